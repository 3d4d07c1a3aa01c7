/*
 * Turns the cart state read from Pedido and Restaurante into display text and lists for data
 * binding. The read-only properties are computed on every get, so the view refreshes only when
 * NotifyAll raises their changes. NotifyAll does not include Desconto, so that label is not
 * refreshed by it. ButtonTexto is the only stored value, and it raises its own change when set.
 */
using System;
using System.ComponentModel;

namespace LanbeVik.ViewModel
{
    /// <summary>
    /// Sobre o MVVM
    /// </summary>
    /// 
    class CarrinhoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Atualiza o ValorPedido e ValorPromocao, StrItensCardapio/StrItensPromocao, ListItensCardapio/ListItensPromocao e Total
        /// </summary>
        public void NotifyAll()
        {
            NotifyPropertyChanged("ValorPedido");
            NotifyPropertyChanged("ValorPromocao");
            NotifyPropertyChanged("StrItensCardapio");
            NotifyPropertyChanged("StrItensPromocao");
            NotifyPropertyChanged("ListItensCardapio");
            NotifyPropertyChanged("ListItensPromocao");
            NotifyPropertyChanged("Total");
        }

        /// <summary>
        /// Valor total do pedido
        /// </summary>
        public string ValorPedido
        {
            get { return "Valor do Pedido: R$" + Pedido.ValorPedido; }
        }
        /// <summary>
        /// Exibe o valor da promoção escolhida
        /// </summary>
        public string ValorPromocao
        {
            // Returns an empty string when no deal is chosen, so the label shows nothing.
            // PromocaoDia's name and total are read only when EscolheuPromocao is true.
            get { return (Pedido.EscolheuPromocao) ? Restaurante.PromocaoDia.Nome + ": R$" + Restaurante.PromocaoDia.ValorTotal : ""; }
        }

        /// <summary>
        /// Exibe o desconto
        /// </summary>
        public string Desconto
        {
            get { return "Desconto: R$" + Pedido.ValorDesconto; }
        }

        /// <summary>
        /// Agregador, somando Cardapio, Promocoes e descontos
        /// </summary>
        public string Total
        {
            get { return $"Total (sem taxa de entrega): R${Pedido.ValorTotalSemEntrega}"; }
        }

        /// <summary>
        /// Exibi a quantidade de itens no cardapio
        /// </summary>
        public string StrItensCardapio
        {
            // The count is read at get time, so three products give "Itens do cardápio (3)". The
            // text changes on screen only after NotifyAll.
            get { return $"Itens do cardápio ({Pedido.ListaProdutos.Count})"; }
        }

        /// <summary>
        /// Exibi a quantidade de itens da promocao
        /// </summary>
        public string StrItensPromocao
        {
            get
            {
                return $"Itens da promoção ({Restaurante.PromocaoDia.ListaItensEscolhidosPromocao.Count})";
            }
        }

        /// <summary>
        /// Returns the same ObservableCollection instance, so a bound list sees adds and removals
        /// directly. The promotion List below raises nothing and needs NotifyAll.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ItemPedido> ListItensCardapio
        {
            get { return Pedido.ListaProdutos; }
        }

        public System.Collections.Generic.List<ItemPromocao> ListItensPromocao
        {
            get { return Restaurante.PromocaoDia.ListaItensEscolhidosPromocao; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string propertyName)
        {
            // Raises the event only when a handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Backing field for ButtonTexto.
        /// </summary>
        private string _buttonTexto;

        /// <summary>
        /// Texto do botão de Alterar/Confirmar Pedido
        /// </summary>
        public string ButtonTexto
        {
            get
            {
                return _buttonTexto;
            }

            set
            {
                _buttonTexto = value;
                this.NotifyPropertyChanged("ButtonTexto");
            }
        }


        public event EventHandler DisplaryAlerta;



        public CarrinhoViewModel()
        {
        }


        public void FinalizarPedido()
        {
        }
    }
}
