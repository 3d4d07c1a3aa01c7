/*
 * Tracks how many units of one product a customer picks in a promotion. For a "VARIADA" promotion,
 * the setter adds up the picks of other products that share this item's QualquerSubtipo and checks
 * the total against the group limit. It then either keeps the new value, or restores the old one
 * and raises DisplayAlerta. For other promotion types it keeps the value and asks
 * PromocaoViewModel to recheck. Every set raises PropertyChanged for QuantidadePedida, but
 * Unidades only refreshes when QuantidadeEscolhidaAlterada is called.
 */
using System;
using System.ComponentModel;
using LanbeVik.ViewModel;
using Xamarin.Forms;

namespace LanbeVik
{
	public class ItemPromocao : Produto , INotifyPropertyChanged
    {
        /// <summary>
        /// Backing count; in a VARIADA promotion with a blank QualquerSubtipo the getter ignores
        /// it.
        /// </summary>
        private int _quantidadePedida;

        /// <summary>
        /// Raised with an AlertaEventArgs holding the title, message and button text when a grouped
        /// pick is refused; a view must subscribe for the customer to see it.
        /// </summary>
        public event EventHandler DisplayAlerta;

		public int IdProduto { get; set; }
		public int IdPromocao { get; set; }
		
		public float NovoValor { get; set; }
		public int QuantidadeMaxMin { get; set; }

		public int QuantidadePedida
		{
			get {
                // Ungrouped items in a VARIADA promotion report the verified promotion count times
                // QuantidadeMaxMin instead of a picked count.
                if (string.IsNullOrWhiteSpace(QualquerSubtipo) && Restaurante.PromocaoDia.Tipo == "VARIADA")
                    return Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada * QuantidadeMaxMin;
                else
                    return _quantidadePedida;
            }
            set {
                // Group limit; it starts at this item's own limit, which is the group's when it is
                // the only product with its QualquerSubtipo.
                var QtdEscolhida = 0;
                var NovaQuantidade = value;
                if (Restaurante.PromocaoDia.Tipo == "VARIADA")
                {
                    var quantidadeAnterior = _quantidadePedida;
                    QtdEscolhida = QuantidadeMaxMin * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada;
                    
                    // Only items in this item's group with a different IdProduto change the
                    // totals; every entry for this same product is passed over.
                    foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
                    {
                        if(IdProduto == item.IdProduto && !string.IsNullOrEmpty(item.QualquerSubtipo))
                        {
                            //nada
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(item.QualquerSubtipo))
                            {
                                if(item.QualquerSubtipo == this.QualquerSubtipo )
                                {
                                    if (IdProduto != item.IdProduto)
                                    {
                                        //Calclula a quantidade max mesmo que ele nao esteja na tela, ou seja, que nenhuma pizza tenha 
                                        //sido pedida
                                        QtdEscolhida = item.QuantidadeMaxMin * Restaurante.PromocaoDia.quantidadePromocaoPedidaVefificada;
                                        // Each match overwrites the limit with its own
                                        // QuantidadeMaxMin times the verified count, so the last
                                        // match decides it; for example 3 × 2 gives 6, and 4
                                        // already picked elsewhere plus a new value of 3 makes 7.
                                        NovaQuantidade = NovaQuantidade + item.QuantidadePedida;
                                    }
                                }
                            }
                        }
                    }
                    // In that example 7 exceeds 6, so the alert reports 1 over and the previous
                    // value is put back.
                    if (NovaQuantidade > QtdEscolhida)
                    {
                        // The alert needs a grouped item and a subscriber, but the value is
                        // refused either way.
                        if (!string.IsNullOrWhiteSpace(QualquerSubtipo) && DisplayAlerta != null)
                        {
                            DisplayAlerta(this, new AlertaEventArgs
                            {
                                Titulo = "Quantidade excedida.",
                                Mensagem = string.Format("Você tentou selecionar {0} {1} a mais do que o permitido pela promoção. Altere a quantidade dos itens no controle [+|-] e tente novamente", NovaQuantidade - QtdEscolhida, subtipo),
                                Cancelar = "Ok. Entendi!"
                            });
                        }
                        _quantidadePedida = quantidadeAnterior;
                        // Notifying after the restore lets a bound control return to the old
                        // count.
                        NotifyPropertyChanged("QuantidadePedida");
                    }
                    else
                    {
                        _quantidadePedida = value;
                        NotifyPropertyChanged("QuantidadePedida");
                    }
                }
                else
                {
                    _quantidadePedida = value;
                    NotifyPropertyChanged("QuantidadePedida");

                    // PromocaoViewModel is only assigned from outside; when it is null no recheck
                    // runs.
                    if (PromocaoViewModel != null)
                    {
                        PromocaoViewModel.QuantidadeAlteradaVerificaPossibilidade();
                    }
                }
            }
		}

		public string Unidades {
			get {
				int quantidade = 0;
				// Zero unidades counts as one unit per pick, so 2 picks of a 6-unit product read
				// "12 Unidades Escolhidas".
				if (this.unidades == 0)
				{
					quantidade = 1;
				}
				else
				{
					quantidade = this.unidades;
				}

				switch (this.QuantidadePedida * quantidade)
				{
					case 0:
						return "Não Escolhido";
					case 1:
						return "1 Unidade Escolhida";
					default:
						return string.Format("{0} Unidades Escolhidas", this.QuantidadePedida * quantidade);
				}
			}
		}
        public string QualquerSubtipo { get; set; }
		public string NomeQuantidade { get {return string.Format("{0} | {1} Unidade(s)", nome, QuantidadePedida); } }
		/// <summary>
		/// Format arguments are swapped, so subtipo is shown before descricao.
		/// </summary>
		public string DescricaoPedida { get { return string.Format("{1} - {0}", descricao, subtipo); } }
		public string ValorTotalPromocao { get
            {
                // VARIADA promotions show a placeholder total; other types multiply the count by
                // ValorPeca, which float.Parse reads with a dot decimal and throws on unreadable
                // text.
                if (Restaurante.PromocaoDia.Tipo == "VARIADA")
                    return string.Format("R$*");
                else
                    return string.Format("R${0}", this.QuantidadePedida * float.Parse(Restaurante.PromocaoDia.ValorPeca, System.Globalization.CultureInfo.InvariantCulture));
            } }

		public ItemPromocao()
        {
        }

        public PromocaoViewModel PromocaoViewModel;

        public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The QuantidadePedida setter never raises a change for Unidades, so call this after a
		/// count changes to refresh that text.
		/// </summary>
		public void QuantidadeEscolhidaAlterada()
		{
			NotifyPropertyChanged("Unidades");
		}
		private void NotifyPropertyChanged(string propertyName)
		{
            // Skips raising the event when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
		}
    }
}
