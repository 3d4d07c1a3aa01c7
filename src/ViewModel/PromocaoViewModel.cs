/*
 * Drives the daily-promotion screen. It reads the shared Restaurante.PromocaoDia, mirrors its
 * items into ItensPromocao, and recomputes the price, the picked-piece count and the "Inclui ..."
 * text whenever an item's QuantidadePedida or the promotion count changes. Each item's
 * PropertyChanged is hooked through the collection's CollectionChanged, so a quantity edit flows
 * to item_PropertyChanged, which raises ValorTotal and rebuilds IncluiPromocao. Two promotion
 * kinds are told apart by the Tipo string: COMBINADO charges per piece against a minimum, and
 * VARIADA charges a fixed price per promotion. Confirmation state lives in the shared
 * Pedido.EscolheuPromocao flag and is reset whenever the promotion count changes.
 */
using LanbeVik.ViewModel.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace LanbeVik.ViewModel
{
    public class PromocaoViewModel : INotifyPropertyChanged
    {
        #region Campos do componente


        private string _tituloPromocao;
        private string _subtituloPromocao;
        private string _ajudaPromocao;
        private string _incluiPromocao;
        private string _pecasEscolhidas;
        private string _minimoPeca;
        private string _valorTotal;
        private string _explicacao;
        private string _ajudaPromocao2;
        /// <summary>
        /// Number of promotions chosen for a VARIADA offer; it changes only through
        /// QuantidadePromocaoVariada, which may refuse a new value.
        /// </summary>
        private int _quantidadePromocaoVariada;
        private string _imagemPromocao;
        /// <summary>
        /// Filled once by the constructor from PromocaoDia.ListaItemPromocao and exposed without a
        /// setter.
        /// </summary>
        private ObservableCollection<ItemPromocao> _itensPromocao;

        #endregion

        #region Getters/Setters de campos

        public string TituloPromocao
        {
            get { return _tituloPromocao; }
            set { _tituloPromocao = value; }
        }

        public string SubtituloPromocao
        {
            get { return _subtituloPromocao; }
            set { _subtituloPromocao = value; }
        }

        public string AjudaPromocao
        {
            get { return _ajudaPromocao; }
            set { _ajudaPromocao = value; }
        }

        public string IncluiPromocao
        {
            get { return _incluiPromocao; }
            set { _incluiPromocao = value; NotifyPropertyChanged("IncluiPromocao"); }
        }

        public string PecasEscolhidas
        {
            get { return _pecasEscolhidas; }
            set { _pecasEscolhidas = value; NotifyPropertyChanged("PecasEscolhidas"); }
        }

        public string MinimoPeca
        {
            get
            {
                _minimoPeca = string.Format("Mínimo de {0} peças.", Restaurante.PromocaoDia.MinimoPeca);
                return _minimoPeca;
            }
            set { _minimoPeca = value; }
        }

        /// <summary>
        /// Computed on every read rather than stored. It sums the items, refreshes PecasEscolhidas
        /// and IncluiPromocao as side effects, and caches the formatted text in _valorTotal.
        /// </summary>
        public string ValorTotal
        {
            get
            {
                int qtdePedidaItens = 0;
                float valor = 0;

                // For COMBINADO the total is QuantidadePedida times ValorPeca, summed over the
                // items: quantities 2, 1 and 0 with ValorPeca "3" give 9. For VARIADA it is
                // ValorUnico times quantidadePromocaoPedidaVefificada, reassigned on each pass, so
                // an empty item list leaves it at 0. Any other Tipo also gives 0. float.Parse reads
                // the stored dot decimal and throws if the string does not parse.
                foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
                {
                    qtdePedidaItens += item.QuantidadePedida;

                    if (Restaurante.PromocaoDia.Tipo == "COMBINADO")
                    {
                        valor += item.QuantidadePedida * float.Parse(Restaurante.PromocaoDia.ValorPeca, System.Globalization.CultureInfo.InvariantCulture);
                        _pecasEscolhidas = string.Format("Peças escolhidas: {0}", qtdePedidaItens);
                    }
                    else if (Restaurante.PromocaoDia.Tipo == "VARIADA")
                    {
                        
                        valor = float.Parse(Restaurante.PromocaoDia.ValorUnico, System.Globalization.CultureInfo.InvariantCulture) * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada;
                        PecasEscolhidas = string.Format("Peças escolhidas: {0}", Restaurante.PromocaoDia.QuantidadeItensPedidos);
                    }
                }

                // Whatever the branches wrote, this last assignment leaves the count as the plain
                // sum of QuantidadePedida over all items and raises PecasEscolhidas.
                PecasEscolhidas = string.Format("Peças escolhidas: {0}", qtdePedidaItens);

              
                    _valorTotal = string.Format("Valor: R${0}", valor);

                // Rebuilds IncluiPromocao, which raises its own change notification, each time the
                // view reads the price.
                UpdateInfoDaPromocaoVariada();
                
                return _valorTotal;
            }
            
        }

        public string Explicacao
        {
            get { return _explicacao; }
            set { _explicacao = value; NotifyPropertyChanged("Explicacao"); }
        }

        public string AjudaPromocao2
        {
            get { return _ajudaPromocao2; }
            set
            {
                _ajudaPromocao2 = value;
            }
        }

        /// <summary>
        /// Changing the promotion count always drops any confirmation first, so the customer must
        /// confirm again at the new size.
        /// </summary>
        public int QuantidadePromocaoVariada
        {
            get
            {
                return _quantidadePromocaoVariada;
            }
            set
            {
                var valorAtual = _quantidadePromocaoVariada;

                ConfirmarPromocao.Texto = "Confirmar Promoção";
                Pedido.EscolheuPromocao = false;
                Explicacao = "";

                // A smaller count is refused when the free-choice pieces already picked would not
                // fit. The field keeps its old value and an alert goes out through DisplayAlerta.
                if (!PodeReduzirQuantidadePromocao(value))
                {
                    Explicacao = string.Format("{0}, para alterar a promoção reduza a quantidade de itens e tente novamente.", Aplicativo.ClienteFb.Nome);
                    _quantidadePromocaoVariada = valorAtual;

                    DisplayAlerta(this, new AlertaEventArgs()
                    {
                        Titulo = "Quantidade excedida!",
                        Mensagem = "Você deve reduzir a quantidade de itens para alterar a promoção",
                        Cancelar = "Ok. Entendi!"
                    });
                }
                else
                {
                    _quantidadePromocaoVariada = value;
                    // Also stored on the shared promotion object. ValorTotal and the VARIADA
                    // helpers read quantidadePromocaoPedidaVefificada, not this member.
                    Restaurante.PromocaoDia.QuantidadePromocaoPedida = value;

                    NotifyPropertyChanged("ValorTotal"); 
                }
                
                // Runs on both outcomes. It resets each fixed item's QuantidadePedida to
                // QuantidadeMaxMin times the promotion count and rebuilds IncluiPromocao.
                UpdateInfoDaPromocaoVariadaNotifyItem();


                // Raised after a refusal too, so a bound control re-reads the field and snaps back
                // to the kept value.
                NotifyPropertyChanged("QuantidadePromocaoVariada");
            }
        }

        public string ImagemPromocao
        {
            get { return _imagemPromocao; }
            set
            {
                _imagemPromocao = value;
            }
        }

        #endregion

        public ConfirmarPromocaoCommand ConfirmarPromocao { get; set; }

        public ObservableCollection<ItemPromocao> ItensPromocao
        {
            get { return _itensPromocao; }
        }

        public event EventHandler DisplayAlerta;

        /// <summary>
        /// ConfirmarPromocao must exist before anything touches QuantidadePromocaoVariada, because
        /// that setter writes its Texto.
        /// </summary>
        public PromocaoViewModel()
        {

            ConfirmarPromocao = new ConfirmarPromocaoCommand(this);
            ConfirmarPromocao.Texto = "Confirmar Promoção";

            _itensPromocao = new ObservableCollection<ItemPromocao>();
            // Subscribed before the items are added, so each Add raises CollectionChanged and
            // hooks that item's PropertyChanged.
            ItensPromocao.CollectionChanged += ItensPromocao_CollectionChanged;

            // A blank promotion name means there is no promotion today, so a fixed title is shown
            // instead.
            if (string.IsNullOrWhiteSpace(Restaurante.PromocaoDia.Nome))
            {
                TituloPromocao = "Sem promoção hoje!";
            }
            else
            {
                TituloPromocao = Restaurante.PromocaoDia.Nome;
            }

            SubtituloPromocao = Restaurante.PromocaoDia.Descricao;
            ImagemPromocao = Restaurante.PromocaoDia.ImagemUrl;

            foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
            {
                _itensPromocao.Add(item);
            }

            // Sets the initial IncluiPromocao text before the view reads it.
            UpdateInfoDaPromocaoVariada();
        }

        /// <summary>
        /// Keeps item subscriptions in step with the collection by unhooking removed items and
        /// hooking added ones. Items must implement INotifyPropertyChanged, otherwise the cast
        /// throws InvalidCastException.
        /// </summary>
        void ItensPromocao_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= item_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only QuantidadePedida changes matter here. The price is re-raised, the included-items
        /// text is rebuilt and any stale explanation is cleared.
        /// </summary>
        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "QuantidadePedida")
            {
                NotifyPropertyChanged("ValorTotal");
                UpdateInfoDaPromocaoVariada();
                Explicacao = "";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Toggles the order's promotion between confirmed and cancelled, but only after the
        /// minimum check passes. A failed check keeps the explanation written by
        /// PodeEscolherPromocao, raises an alert and forces the promotion off.
        /// </summary>
        public void ConfirmarPromocaoMetodo()
        {
            if (!PodeEscolherPromocao())
            {
                DisplayAlerta(this, new AlertaEventArgs()
                {
                    Titulo = "Itens insuficientes",
                    Mensagem = "Não foi escolhido a quantidade mínima de produtos da sua promoção. Verifique e tente novamente.",
                    Cancelar = "Ok"
                });

                Pedido.EscolheuPromocao = false;
                return;
            }

            // Because this is a toggle, a second successful call cancels the promotion and
            // restores the button caption.
            Pedido.EscolheuPromocao = !Pedido.EscolheuPromocao;

            if (Pedido.EscolheuPromocao == true)
            {
                Explicacao = "Promoção inserida!";
                ConfirmarPromocao.Texto = "Cancelar promoção";
            }
            else
            {
                ConfirmarPromocao.Texto = "Confirmar promoção";
                Explicacao = "";
            }
        }

        /// <summary>
        /// Undoes a confirmation when an item change leaves the promotion incomplete. The shortfall
        /// message that PodeEscolherPromocao writes is cleared right away.
        /// </summary>
        public void QuantidadeAlteradaVerificaPossibilidade()
        {
            if (!PodeEscolherPromocao())
            {
                ConfirmarPromocao.Texto = "Confirmar promoção";
                Explicacao = "";
                Pedido.EscolheuPromocao = false;
            }
        }

        /// <summary>
        /// Checks that quantidadePromocao promotions can hold every free-choice piece already
        /// picked. Only items with a QualquerSubtipo count, and the per-promotion limit adds the
        /// QuantidadeMaxMin of each label, as PodeEscolherPromocao does. With limit 5 and 12 pieces
        /// picked, 2 promotions give 10 &lt; 12, so false; 3 give 15, so true. With no free-choice
        /// items, 0 &lt; 0 is false and the result is true.
        /// </summary>
        public bool PodeReduzirQuantidadePromocao(int quantidadePromocao)
        {
            var qtdePedidaItens = 0;
            int quantidadeMaxMin = 0;
            var subtipo = "";

            foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
            {
                if (!string.IsNullOrWhiteSpace(item.QualquerSubtipo))
                {
                    qtdePedidaItens += item.QuantidadePedida;
                    if (subtipo != item.QualquerSubtipo)
                    {
                        subtipo = item.QualquerSubtipo;
                        quantidadeMaxMin += item.QuantidadeMaxMin;
                    }
                }
            }

            if (quantidadePromocao * quantidadeMaxMin < qtdePedidaItens)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For VARIADA, builds "Inclui ..." from each item's QuantidadeMaxMin times the promotion
        /// count, labelled by QualquerSubtipo when set and by subtipo otherwise. Other types show
        /// the minimum piece count instead.
        /// </summary>
        public void UpdateInfoDaPromocaoVariada()
        {

            if (Restaurante.PromocaoDia.Tipo == "VARIADA")
            {

                List<SubtipoQuantidade> subtipoQuantidade = new List<SubtipoQuantidade>();


                for (int i = 0; i < Restaurante.PromocaoDia.ListaItemPromocao.Count; i++)
                {
                    var item = Restaurante.PromocaoDia.ListaItemPromocao[i];

                    if (!string.IsNullOrWhiteSpace(item.QualquerSubtipo))
                    {
                        subtipoQuantidade.Add(new SubtipoQuantidade()
                        {
                            Quantidade = item.QuantidadeMaxMin,
                            Subtipo = item.QualquerSubtipo
                        });
                    }
                    else
                    {
                        subtipoQuantidade.Add(new SubtipoQuantidade()
                        {
                            Quantidade = item.QuantidadeMaxMin,
                            Subtipo = item.subtipo
                        });
                    }
                }

                var incluiPromocao = "Inclui ";

                for (int i = 0; i < subtipoQuantidade.Count; i++)
                {
                    var item = subtipoQuantidade[i];
                    // Labels of an earlier entry are skipped, so repeated free-choice entries
                    // appear once. Sushi 5, sushi 5 and temaki 1 with 2 promotions give "Inclui
                    // 10 sushi, 2 temaki".
                    if (!subtipoQuantidade.Take(i).Any(s => s.Subtipo == item.Subtipo))
                        if (i == 0)
                            incluiPromocao += string.Format("{0} {1}", item.Quantidade * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada, item.Subtipo);
                        else if (i == 1)
                            incluiPromocao += string.Format(", {0} {1}", item.Quantidade * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada, item.Subtipo);
                        else
                            incluiPromocao += string.Format(", {0} {1}", item.Quantidade * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada, item.Subtipo);
                }

                IncluiPromocao = incluiPromocao;
            }
            else
            {
                IncluiPromocao = string.Format("Mínimo de {0} peças", Restaurante.PromocaoDia.MinimoPeca);
            }
        }

        /// <summary>
        /// Builds the same text as UpdateInfoDaPromocaoVariada and also makes fixed items'
        /// quantities follow the promotion count. For non-VARIADA types nothing changes.
        /// </summary>
        public void UpdateInfoDaPromocaoVariadaNotifyItem()
        {

            if (Restaurante.PromocaoDia.Tipo == "VARIADA")
            {
                List<SubtipoQuantidade> subtipoQuantidade = new List<SubtipoQuantidade>();


                for (int i = 0; i < Restaurante.PromocaoDia.ListaItemPromocao.Count; i++)
                {
                    var item = Restaurante.PromocaoDia.ListaItemPromocao[i];

                    if (!string.IsNullOrWhiteSpace(item.QualquerSubtipo))
                    {
                        subtipoQuantidade.Add(new SubtipoQuantidade()
                        {
                            Quantidade = item.QuantidadeMaxMin,
                            Subtipo = item.QualquerSubtipo
                        });
                    }
                    else
                    {
                        subtipoQuantidade.Add(new SubtipoQuantidade()
                        {
                            Quantidade = item.QuantidadeMaxMin,
                            Subtipo = item.subtipo
                        });
                        // Fixed items are not chosen by the customer: with QuantidadeMaxMin 1 and
                        // 3 promotions, the item is set to 3.
                        item.QuantidadePedida = (item.QuantidadeMaxMin * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada);
                    }
                }

                var incluiPromocao = "Inclui ";

                for (int i = 0; i < subtipoQuantidade.Count; i++)
                {
                    var item = subtipoQuantidade[i];
                    if (!subtipoQuantidade.Take(i).Any(s => s.Subtipo == item.Subtipo))
                        if (i == 0)
                            incluiPromocao += string.Format("{0} {1}", item.Quantidade * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada, item.Subtipo);
                        else if (i == 1)
                            incluiPromocao += string.Format(", {0} {1}", item.Quantidade * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada, item.Subtipo);
                        else
                            incluiPromocao += string.Format(", {0} {1}", item.Quantidade * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada, item.Subtipo);
                }

                IncluiPromocao = incluiPromocao;
            }


        }

        /// <summary>
        /// Decides whether the picked quantities complete the promotion. When they do not, it
        /// writes a message with the missing count into Explicacao. Unknown Tipo values return
        /// false.
        /// </summary>
        public bool PodeEscolherPromocao()
        {
            if (Restaurante.PromocaoDia.Tipo == "COMBINADO")
            {
                int qtdePedidaItens = 0;

                foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
                {
                    qtdePedidaItens += item.QuantidadePedida;
                }

                // MinimoPeca 10 with 7 pieces picked fails and asks for 3 more.
                if (Restaurante.PromocaoDia.MinimoPeca > qtdePedidaItens)
                {
                    Explicacao = string.Format("{0}, para completar a promoção adicione mais {1} item(ns). A direita do produto escolha a quantidade desejada e envie novamente.", Aplicativo.ClienteFb.Nome, Restaurante.PromocaoDia.MinimoPeca - qtdePedidaItens);

                    return false;
                }

                return true;
            }
            else if (Restaurante.PromocaoDia.Tipo == "VARIADA")
            {
                var qtdePedidaItens = 0;
                int quantidadeMaxMin = 0;
                var subtipo = "";

                foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
                {
                    // The required total adds the QuantidadeMaxMin of each free-choice item whose
                    // label differs from the previous free-choice item's, so a run of same-label
                    // rows counts once. Sushi 5, sushi 5 and hot 3 with 2 promotions need 2 × 8 =
                    // 16; with 10 picked, 6 are missing.
                    if (!string.IsNullOrWhiteSpace(item.QualquerSubtipo))
                    {
                        qtdePedidaItens += item.QuantidadePedida;
                        if (subtipo != item.QualquerSubtipo)
                        {
                            subtipo = item.QualquerSubtipo;
                            quantidadeMaxMin += item.QuantidadeMaxMin;
                        }
                    }
                }

                if ((Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada * quantidadeMaxMin) > qtdePedidaItens)
                {
                    float itensFaltantes = (Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada * quantidadeMaxMin) - qtdePedidaItens;
                    Explicacao = string.Format("{0}, para completar a promoção adicione mais {1} item(ns). À direita do produto escolha a quantidade desejada e envie novamente.", Aplicativo.ClienteFb.Nome, itensFaltantes);

                    return false;
                }

                return true;

            }

            return false;
        }
    }
}
