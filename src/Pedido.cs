/*
 * Holds the single in-progress order in static state shared across the app and derives its money
 * totals. Items accumulate in ListaProdutos through AddProduto, and ValorPedido sums their line
 * values. ValorPromocao adds the daily promotion when it was chosen, ValorDesconto subtracts the
 * customer discount, and ValorTaxaEntrega adds a neighbourhood fee looked up in
 * Aplicativo.ListPrecoBairro. Every total is recomputed on each read, so a change to the items,
 * the promotion flag or ReceberEmCasa shows up at once.
 */
using LanbeVik.Model;
using System;
using System.Collections.ObjectModel;

namespace LanbeVik
{
    public class Pedido
    {

        public static ObservableCollection<ItemPedido> ListaProdutos { get; set; }

        public static bool EscolheuPromocao { get; set; }
        public static string FormaPagamento { get; set; }
        public static string DescricaoFormaPagamento { get; set; }

        
      


        public static float ValorTaxaEntrega
        {
            get
            {
                if (Aplicativo.ListPrecoBairro == null ||
                    String.IsNullOrWhiteSpace(Aplicativo.ClienteFb.Bairro))
                {
                    return 0;
                }

                if (ReceberEmCasa == false)
                {
                    return 0;
                }

                // The customer's neighbourhood is upper-cased, passed through Controle.TirarAcento
                // and trimmed, but list names are only trimmed and compared case-sensitively with
                // String.Compare, so an entry matches only if it is already stored in that form.
                // An unmatched neighbourhood costs 0.
                string bairro = Aplicativo.ClienteFb.Bairro.ToUpper();
                bairro = Controle.TirarAcento(bairro).Trim();
                float valRet = 0;
                foreach (PrecoBairro pb in Aplicativo.ListPrecoBairro)
                {


                    if (String.Compare(pb.Nome.Trim(),bairro) == 0)
                    {
                        valRet = pb.Valor;
                        break;
                    }
                }

                return valRet;
            }
        }



        //Valor total sem a taxa de entrega
        public static float ValorTotalSemEntrega
        {
            get
            {
                // Same sum as ValorTotal but without the fee and without its empty-order shortcut,
                // e.g. items 30 + promotion 20 - discount 5 = 45.
                return ValorPedido + ValorPromocao - ValorDesconto;
            }
        }



        public static float ValorTotal
        {
            get
            {
                if (ListaProdutos == null)
                {
                    ListaProdutos = new ObservableCollection<ItemPedido>();
                }
                
                // An empty order without the promotion returns only the delivery fee, so the
                // customer discount is not subtracted.
                if (ListaProdutos.Count == 0 && !EscolheuPromocao)
                {
                    return ValorTaxaEntrega;
                }

                return ValorPedido + ValorPromocao + ValorTaxaEntrega - ValorDesconto;
            }
            private set { ValorTotal = value; }
        }

        public static string  Observacao { get; set; }


        public static void AddProduto(ItemPedido item)
        {
            if (ListaProdutos == null)
                ListaProdutos = new ObservableCollection<ItemPedido>();

            ListaProdutos.Add(item);

        }



        //Desconto do cliente
        public static float ValorDesconto 
        {
            get {

                // Read whether or not the promotion was chosen, so
                // Restaurante.PromocaoDia.DescontoCliente must be non-null.
                return Restaurante.PromocaoDia.DescontoCliente.Valor;
            }
        }

        public static float ValorPedido
        {

            get
            {
                if (ListaProdutos == null)
                {                   
                    ListaProdutos = new ObservableCollection<ItemPedido>();                       
                }
                float value = 0;
                foreach (ItemPedido item in ListaProdutos)
                {
                    value = value + item.Valor;
                }
                return value;
            }

        }

        public override string ToString()
        {
            return string.Format("Valor do pedido: R${0}", ValorPedido);
        }

        public static float ValorPromocao 
        {
            get
            {
                if (EscolheuPromocao == false)
                {
                    return 0;
                }
                return Restaurante.PromocaoDia.ValorTotal;
            }
        }

        public static bool ReceberEmCasa = true;

       
    }
}
