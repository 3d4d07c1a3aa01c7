/*
 * Backs the order confirmation screen: payment choice, delivery address, fee and total text, wait
 * time, and loading the customer's last address. Plain setters store the value and notify.
 * TaxaEntrega and ValorTotal compute their text from Pedido and Aplicativo each time they are
 * read. Setting Bairro writes the district into Aplicativo.ClienteFb, refreshes the fee text and
 * raises SugestaoBairroTextChanged with a matching name from Aplicativo.ListPrecoBairro.
 * BuscarUltimoEndereco fetches the last address over HTTP, deserializes the JSON into
 * UltimoEndereco and hands it to the page through OnBuscarEndereco, while BuscaEndereco carries
 * the status text.
 */
using Newtonsoft.Json;
using LanbeVik.ViewModel.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace LanbeVik.ViewModel
{
    /// <summary>
    /// Sobre o MVVM
    /// </summary>
    class ConfirmacaoPedidoViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Descrição de pagamento
        /// </summary>
        private string _descricaoPagamento;

        /// <summary>
        /// Placeholder do campo Descrição de pagamento
        /// </summary>
        private string _placeholderDescricaoPagamento;

        /// <summary>
        /// Cidade que será entregue (sempre Rio das Ostras no momento)
        /// </summary>
        private string _cidade;

        /// <summary>
        /// Bairro que será entregue
        /// </summary>
        private string _bairro;

        /// <summary>
        /// Logradouro (rua, avenida, etc) que será entregue
        /// </summary>
        private string _logradouro;

        /// <summary>
        /// Numero da residencia que será entregue
        /// </summary>
        private string _numero;

        /// <summary>
        /// Observacao da entrega, etc...
        /// </summary>
        private string _observacao;

        /// <summary>
        /// Valor da Entrega
        /// </summary>
        private string _taxaEntrega;

        /// <summary>
        /// Texto de retorno da busca do ultimo endereco
        /// </summary>
        private string _buscaEndereco;

        /// <summary>
        /// Lista das formas de pagamento disponíveis
        /// </summary>
        public string[] OpcoesPagamento
        {
            get
            {
                // Returns the restaurant's array itself. Its entries are the names that the
                // PlaceholderDescricaoPagamento getter compares against.
                return Aplicativo.Restaurante.FormasPagamento;
            }
        }

        /// <summary>
        /// Descrição do pagamento, pode ser a bandeira do cartão (nesse caso faz a maquininha levar até o cliente)
        /// ou o troco que o cliente vai receber
        /// </summary>
        public string DescricaoPagamento
        {
            get { return _descricaoPagamento; }
            set
            {
                _descricaoPagamento = value;
                NotifyPropertyChanged("DescricaoPagamento");
            }
        }

        /// <summary>
        /// Exibi um placeholder no campo Descrição do Pagamento para melhor entendimento do cliente
        /// </summary>
        public string PlaceholderDescricaoPagamento
        {
            get
            {
                // The stored value is the chosen payment option, and this getter maps it to hint
                // text. "Dinheiro" gives "Troco em R$", "Ticket Restaurante" or "Sodexo Refeição"
                // gives "Ticket", and anything else, null included, gives "Bandeira do Cartão".
                // Each read also overwrites DescricaoPagamento and notifies it: it becomes empty
                // for cash and cards and "Ticket" for the two vouchers. So every re-read replaces
                // what the customer typed there.
                if (_placeholderDescricaoPagamento == "Dinheiro")
                {
                    _descricaoPagamento = "";
                    NotifyPropertyChanged("DescricaoPagamento");
                    return "Troco em R$";
                }
                else if (_placeholderDescricaoPagamento == "Ticket Restaurante" || _placeholderDescricaoPagamento == "Sodexo Refeição")
                {
                    _descricaoPagamento = "Ticket";
                    NotifyPropertyChanged("DescricaoPagamento");
                    return "Ticket";
                }

                _descricaoPagamento = "";
                NotifyPropertyChanged("DescricaoPagamento");
                return "Bandeira do Cartão";
            }
            set
            {
                // Only the placeholder is notified here. The binding's re-read then runs the
                // getter above, and that getter resets the description.
                _placeholderDescricaoPagamento = value;
                NotifyPropertyChanged("PlaceholderDescricaoPagamento");
            }
        }

        /// <summary>
        /// Cidade
        /// </summary>
        public string Cidade
        {
            // The getter returns a fixed name whatever the setter stores in _cidade.
            get { return "Rio das Ostras"; }
            set
            {
                _cidade = value;
                NotifyPropertyChanged("Cidade");
            }
        }

        /// <summary>
        /// Bairro
        /// </summary>
        public string Bairro
        {
            get
            {
                // Null, empty or whitespace-only input becomes "", so bindings never receive null.
                if (string.IsNullOrWhiteSpace(_bairro))
                    return "";

                return _bairro;
            }
            set
            {
                // The input is upper-cased and passed through Controle.TirarAcento before it is
                // stored, so the prefix match below compares in that form. For example, typing
                // "cen" is stored as "CEN" and matches only table names that begin with "CEN".
                _bairro = Controle.TirarAcento(value.ToUpper());
                // The fee text shows the district read from Aplicativo.ClienteFb.Bairro, not from
                // this field. That is why the value is copied there before TaxaEntrega is
                // notified.
                Aplicativo.ClienteFb.Bairro = _bairro;
                NotifyPropertyChanged("Bairro");
                NotifyPropertyChanged("TaxaEntrega");

                //Autocomplete
                if (string.IsNullOrWhiteSpace(_bairro))
                {
                    // When the field is blank, an empty suggestion is sent so the listener can
                    // clear its hint.
                    if (SugestaoBairroTextChanged != null)
                        SugestaoBairroTextChanged(this, new SugestaoBairroEventArgs { SugestaoBairro = "" });
                }
                else
                {
                    // Only the first name in list order that starts with the typed text is
                    // suggested, because break ends the scan. If no name matches, no event is
                    // raised at all.
                    foreach (PrecoBairro bairroTabela in Aplicativo.ListPrecoBairro)
                    {
                        if (bairroTabela.Nome.StartsWith(_bairro))
                        {
                            if (SugestaoBairroTextChanged != null)
                                SugestaoBairroTextChanged(this, new SugestaoBairroEventArgs { SugestaoBairro = bairroTabela.Nome });

                            break;
                        }
                    }
                }
            }
        }

        #region ♦ Eventos converter AutoCompleteBox para AutoCompleteEntry (SugestaoBairroTextChanged)

        /// <summary>
        /// The event is raised with SugestaoBairroEventArgs but declared as a plain EventHandler,
        /// so handlers must cast the args to read SugestaoBairro.
        /// </summary>
        public event EventHandler SugestaoBairroTextChanged;

        #endregion

        /// <summary>
        /// Logradouro
        /// </summary>
        public string Logradouro
        {
            get { return _logradouro; }
            set
            {
                _logradouro = value;
                NotifyPropertyChanged("Logradouro");
            }
        }

        /// <summary>
        /// Numero da casa/residencia
        /// </summary>
        public string Numero
        {
            get { return _numero; }
            set
            {
                _numero = value;
                NotifyPropertyChanged("Numero");
            }
        }

        /// <summary>
        /// Observacao
        /// </summary>
        public string Observacao
        {
            get { return _observacao; }
            set
            {
                _observacao = value;
                NotifyPropertyChanged("Observacao");
            }
        }

        /// <summary>
        /// Valor da Entrega
        /// </summary>
        public string TaxaEntrega
        {
            get
            {
                string strTaxaEntrega = "";

                // The text is chosen in three cases. Pickup shows the fee with "Retirar no local".
                // Home delivery with a non-zero fee shows the fee and the customer's district, for
                // example "(CENTRO)". Home delivery with a zero fee shows "R$?" as an unknown
                // district.
                var valorTaxaEntrega = Pedido.ValorTaxaEntrega;
                strTaxaEntrega = $"Valor total: R${Pedido.ValorTotal}";
                //Retirar no local
                if (!Pedido.ReceberEmCasa)
                    strTaxaEntrega = $"Taxa de entrega: R${valorTaxaEntrega} (Retirar no local)";
                else if (valorTaxaEntrega != 0)
                    strTaxaEntrega = $"Taxa de entrega: R${valorTaxaEntrega} ({Aplicativo.ClienteFb.Bairro})";
                else
                    strTaxaEntrega = $"Taxa de entrega: R$? (desconhecido)";

                if (string.IsNullOrWhiteSpace(strTaxaEntrega))
                    return "";
                else
                {
                    // Every read of the fee text also raises ValorTotal's change. This is how the
                    // Bairro setter and NotifyTaxaEntrega get the total label refreshed as well.
                    NotifyPropertyChanged("ValorTotal");//Atualizar o valor
                    return strTaxaEntrega;
                }
            }
            set
            {
                // The setter ignores the incoming value; the displayed text always comes from the
                // getter.
                _taxaEntrega = "";
            }
        }

        /// <summary>
        /// Valor Total (com entrega ou sem entrega)
        /// </summary>
        public string ValorTotal
        {
            get
            {
                // Pedido.ValorTotal is read fresh, so it follows whatever fee Pedido holds at that
                // moment.
                return $"Valor total: R${Pedido.ValorTotal}";
            }
        }

        /// <summary>
        /// Retorna o tempo de espera e monta a string "Tempo de espera: _ min"
        /// </summary>
        public string TempoEspera
        {
            get
            {
                // The value is inserted as it is, so any unit must already be part of
                // Aplicativo.Restaurante.TempoEspera.
                return $"Tempo de espera: {Aplicativo.Restaurante.TempoEspera}";
            }
        }

        /// <summary>
        /// Lista de bairros, yes!
        /// </summary>
        public List<string> BairrosList
        {
            get
            {
                // Returns the shared list instance held by Aplicativo.
                return Aplicativo.ListBairrosNomes;
            }
        }

        /// <summary>
        /// Começando a usar o MVVM
        /// </summary>
        public UsarUltimoEnderecoCommand UsarUltimoEnderecoCommand { get; set; }
        public ConfirmacaoPedidoViewModel()
        {
            // PropertyChanged is still null during construction, so these two calls raise nothing.
            // The first binding reads the values directly.
            NotifyPropertyChanged("BairrosList");

            NotifyPropertyChanged("TaxaEntrega");

            // The command is given this instance when it is created.
            UsarUltimoEnderecoCommand = new UsarUltimoEnderecoCommand(this);
        }

        /// <summary>
        /// Notificar apenas o TaxaEntrega e o TempoEspera
        /// </summary>
        public void NotifyTaxaEntrega()
        {
            // Lets outside code refresh the fee and wait time. Because the TaxaEntrega getter
            // raises ValorTotal, the total refreshes too.
            this.NotifyPropertyChanged("TaxaEntrega");
            this.NotifyPropertyChanged("TempoEspera");
        }

        #region ♦ PropertyChanged ♦

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string propertyName)
        {
            // Raises the event only when a handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region ▒ Buscando último endereço do cliente

        /// <summary>
        /// OnBuscarEndereco vai ser ligado na página det confirmação
        /// </summary>
        public event EventHandler OnBuscarEndereco;

        /// <summary>
        /// Buscando o ultimo endereco
        /// </summary>
        public async void BuscarUltimoEndereco()
        {
            // Shown while the request is running. Because the method is async void, callers cannot
            // await it or catch its exceptions.
            this.BuscaEndereco = "Aguarde...";

            Controle c = new Controle();
            // The customer id is URI-escaped before it goes into the query.
            var endereco = await c.HttpGetString($"https://pedidos.example/jsonwebservice/getenderecoultimopedido.aspx?cliente={Uri.EscapeDataString(Aplicativo.ClienteFb.IdCliente)}");
            // The outcome is reported only when OnBuscarEndereco has a subscriber. With none,
            // BuscaEndereco stays "Aguarde...".
            if (OnBuscarEndereco != null)
            {
                // A body equal to the literal text "null", a failed request and an unreadable body
                // count as not found.
                UltimoEndereco ultimoEndereco = null;
                try { ultimoEndereco = JsonConvert.DeserializeObject<UltimoEndereco>(endereco); } catch (Exception) { }
                if (ultimoEndereco == null)
                {
                    OnBuscarEndereco(this, new BuscaEnderecoEventArgs { Mensagem = "Endereço Não Encontrado.", Encontrado = false });
                    this.BuscaEndereco = "Endereço Não Encontrado.";
                }
                else
                {
                    // The JSON body is mapped onto UltimoEndereco and passed to the subscriber in
                    // the event args.
                    OnBuscarEndereco(this, new BuscaEnderecoEventArgs { Mensagem = "Endereço Encontrado.", Encontrado = true, Endereco = ultimoEndereco });
                    this.BuscaEndereco = "Endereço Encontrado.";
                }
            }
        }

        /// <summary>
        /// Busca
        /// </summary>
        public string BuscaEndereco
        {
            get
            {
                return _buscaEndereco;
            }
            set
            {
                // Holds the status text bound on the page; "Aguarde..." or the result message.
                _buscaEndereco = value;
                NotifyPropertyChanged("BuscaEndereco");
            }
        }

        #endregion
    }
}
