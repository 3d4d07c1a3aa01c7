/*
 * Gathers the current order into objects for sending and receiving. PedidoEnvio keeps no state
 * beyond the order id and status. Every other property reads Aplicativo.ClienteFb, the static
 * Pedido, Restaurante.PromocaoDia or Aplicativo.Restaurante at the moment it is read, so a
 * serializer sees whatever those hold at that time. AndamentoPedido holds an order's progress, and
 * PedidoEfetuado repeats PedidoEnvio's fields as plain settable properties for the server's reply.
 */
using LanbeVik.Model;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LanbeVik
{
    /// <summary>
    /// classe apenas para envio do pedido
    /// </summary>
    public class PedidoEnvio
    {
        /// <summary>
        /// These three properties are the only settable data in the class; the caller sets them and
        /// nothing here derives them.
        /// </summary>
        public string IdPedido { get; set; }

        public string EstadoPedido { get; set; }

        public string DescricaoEstadoPedido { get; set; }

        /// <summary>
        /// The customer fields below read through Aplicativo.ClienteFb on every access, so it must
        /// be non-null when the object is serialized.
        /// </summary>
        public string IdCliente
        {
            get { return Aplicativo.ClienteFb.IdCliente; }
        }

        public string EmailCliente
        {
            get { return Aplicativo.ClienteFb.Email; }
        }

        public string Logradouro
        {
            get { return Aplicativo.ClienteFb.Rua;}
        }

        public string Bairro
        {
            get { return Aplicativo.ClienteFb.Bairro; }
        }

        public string DetalheEndereco
        {
            get
            {
                return Aplicativo.ClienteFb.ObsEndereco;
            }
        }

        public string Cidade
        {
            get { return Aplicativo.ClienteFb.Cidade; }
        }
        public string NumeroLogradouro
        {
            get { return Aplicativo.ClienteFb.NumeroRua; }
        }

        /// <summary>
        /// Coordinates are passed as strings, exactly as stored on the customer record.
        /// </summary>
        public string Latitude
        {
            get { return Aplicativo.ClienteFb.Latitude; }
        }

        public string Longitude
        {
            get { return Aplicativo.ClienteFb.Longitude; }
        }

        /// <summary>
        /// Lists only promotion items with a nonzero quantity, copied field by field. Without the
        /// promotion, an empty list is sent rather than null.
        /// </summary>
        public List<ItemPromocaoEnvio> ListaItensPromocao
        {

            get
            {
                if (Pedido.EscolheuPromocao == true)
                {

                    List<ItemPromocaoEnvio> listProd = new List<ItemPromocaoEnvio>();
                    foreach (var itemPromocao in Restaurante.PromocaoDia.ListaItemPromocao )
                    {
                        // E.g. promotion items with quantities 1, 0 and 2 send two entries, each
                        // keeping its own IdPromocao.
                        if (itemPromocao.QuantidadePedida != 0)
                        {
                            ItemPromocaoEnvio itemPromocaoEnvio = new ItemPromocaoEnvio()
                            {
                                IdProduto = itemPromocao.IdProduto,
                                QuantidadePedida = itemPromocao.QuantidadePedida,
                                IdPromocao = itemPromocao.IdPromocao
                            };

                            listProd.Add(itemPromocaoEnvio);

                        }
                    }

                        return listProd;
                }

                return new List<ItemPromocaoEnvio>();
                
               
                         

            }

        }

        /// <summary>
        /// Flag se cliente pediu promocao do dia
        /// </summary>
        public bool EscolheuPromocao
        {
            get
            {
                return Pedido.EscolheuPromocao;

            }
        }


        public List<ItemPedidoEnvio> ListaItensPedido
        {

            get
            {
                // This list reads Pedido.ListaProdutos without a null check, so AddProduto or one
                // of Pedido's totals must have created the collection first. Items with quantity 0
                // are dropped, e.g. lines with quantities 2, 0 and 1 send two entries.
                List<ItemPedidoEnvio> listProd = new List<ItemPedidoEnvio>();               
                foreach (var itenPedido in Pedido.ListaProdutos)
                {
                    if (itenPedido.Quantidade!=0)
                    {
                        // Sends only the product id, quantity and note; the price and names stay
                        // in the ItemPedido.
                        ItemPedidoEnvio itenPedidoEnvio = new ItemPedidoEnvio()
                        {
                            IdProduto = itenPedido.Item.id_prod,
                            QuantidadePedida = itenPedido.Quantidade,
                            Obs = itenPedido.Observacao
                        };
                        listProd.Add(itenPedidoEnvio);
                    }                                      

                }

                return listProd;

            }

        }

        public string Dispositivo
        {

            get
            {
                string sRetorno = string.Empty;
                // Any platform other than Android or iOS is reported as "Windows".
                if (Xamarin.Forms.Device.OS== TargetPlatform.Android)
                {
                    sRetorno = "Android";
                }
                else if(Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                {
                    sRetorno = "iOS";
                }
                else
                {
                    sRetorno = "Windows";
                }
                return sRetorno;
            }

        }

        public string ValorTotalPedido
        {
            get
            {
                // The total and the fee are sent as strings from float.ToString() in the current
                // culture, so the decimal separator follows the device, e.g. 37.5 becomes "37,5"
                // under pt-BR.
                return Pedido.ValorTotal.ToString();
            }
        }

        public string ValorTaxaEntrega
        {
            get
            {
                // Uses the same neighbourhood lookup as Pedido.ValorTaxaEntrega, so it is 0 for
                // pickup or for an unmatched neighbourhood.
                return Pedido.ValorTaxaEntrega.ToString();
            }
        }
        public string DataPedido
        {
            get
            {
                // Taken from the local device clock each time the property is read, so two
                // serializations give different values.
                return System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff");
            }
        }

        public string FormaPagamento
        {
            get
            {
                // The payment fields pass through as set on Pedido; nothing here checks them
                // against Restaurante.FormasPagamento.
                return Pedido.FormaPagamento;
            }
        }
        public string DescricaoFormaPagamento
        {
            get
            {
                return Pedido.DescricaoFormaPagamento;
            }
        }

        public string TempoEsperaMaxAtual
        {
            get
            {
                // Delivery orders get the "min ~ max" range and pickup orders get the local wait
                // time, as chosen by Restaurante.TempoEspera.
                return string.Format("{0}", Aplicativo.Restaurante.TempoEspera);
            }
        }

        public bool ReceberEmCasa
        {
            get
            {
                // True sends the order to the customer's address and false means pickup. The same
                // flag also sets the fee to zero and chooses the wait-time text.
                return Pedido.ReceberEmCasa;
            }
        }

        public Desconto DescontoCliente
        {
            get
            {
                // Sent as the whole Desconto object from the daily promotion, whether or not the
                // promotion was chosen.
                return Restaurante.PromocaoDia.DescontoCliente;
            }
        }

    }

    /// <summary>
    /// Progress of a submitted order: its state, a message, its dates and whether it has been
    /// handled.
    /// </summary>
    public class AndamentoPedido
    {
        public string IdPedido { get; set; }
        public string Mensagem { get; set; }
        public string Estado { get; set; }
        public string DataAtendida { get; set; }
        public string DataRecebimentoPedido { get; set; }
        public bool PedidoAtendido { get; set; }
    }

    /// <summary>
    /// Classe para retorno do envio do pedido para o servidor
    /// </summary>
    public class PedidoEfetuado
    {
        /// <summary>
        /// codigo único que pode ser consultado pelo cliente para verificar andamento
        /// </summary>
        public string IdPedido { get; set; }

        /// <summary>
        /// tempo que o servidor do restaurante recebeu o pedido
        /// </summary>
        public string DataAtendida { get; set; }
      
        /// <summary>
        /// tempo que o pedido foi processado na central
        /// </summary>
        public string DataProcessada { get; set; }
        
        /// <summary>
        /// status do pedido
        /// </summary>
        public string EstadoPedido { get; set; }

        /// <summary>
        /// detalhe da descricao do pedido
        /// </summary>
        public string DetalheEndereco { get; set; }

        /// <summary>
        /// tempo de espera maximo atualizado
        /// </summary>
        public string TempoEsperaMaxAtual { get; set; }

        /// <summary>
        /// descricao do status do pedido
        /// </summary>
        public string DescricaoEstadoPedido { get; set; }

        /// <summary>
        /// Id do cliente
        /// </summary>
        public string IdCliente { get; set; }
        
        /// <summary>
        /// email do cliente
        /// </summary>
        public string EmailCliente { get; set; }
        
        /// <summary>
        /// rua do cliente
        /// </summary>
        public string Logradouro { get; set; }
        
        /// <summary>
        /// Bairro do cliente
        /// </summary>
        public string Bairro { get; set; }
        
        /// <summary>
        /// cidade do cliente
        /// </summary>
        public string Cidade { get; set; }
        
        /// <summary>
        /// numero da residencia
        /// </summary>
        public string NumeroLogradouro { get; set; }
        
        /// <summary>
        /// latitude do endereço do cliente
        /// </summary>
        public string Latitude { get; set; }
        
        /// <summary>
        /// longitude do endereco do cliente
        /// </summary>
        public string Longitude { get; set; }
        
        /// <summary>
        /// lista dos itens promocao da promocao do dia
        /// </summary>
        public List<ItemPromocaoEnvio> ListaItensPromocao { get; set; }
        
        /// <summary>
        /// flag para saber se cliente escolheu promoçao do dia
        /// </summary>
        public bool EscolheuPromocao { get; set; }
        
        /// <summary>
        /// lista dos itens pedidos pelo cliente
        /// </summary>
        public List<ItemPedidoEnvio> ListaItensPedido { get; set; }
       
        
        /// <summary>
        /// string avisando em qual O pedido foi feito
        /// </summary>
        public string Dispositivo { get; set; }
       
        
        /// <summary>
        /// valor final do pedido
        /// </summary>
        public string ValorTotalPedido { get; set; }
        
        /// <summary>
        /// data que o pedido foi feito
        /// </summary>
        public string DataPedido { get; set; }

        /// <summary>
        /// Same values as PedidoEnvio.FormaPagamento and DescricaoFormaPagamento.
        /// </summary>
        public string FormaPagamento { get; set; }

        public string DescricaoFormaPagamento { get; set; }


        /// <summary>
        /// flag avisando se pediu entrega - 
        /// TRUE = entregar na casa do cliente
        /// FALSE = pedido retirado no restaurante
        /// 
        /// </summary>
        public bool ReceberEmCasa { get; set; }


    }
}
