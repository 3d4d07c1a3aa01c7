/*
 * Wire shape of one ordered product, filled by PedidoEnvio.ListaItensPedido from an ItemPedido.
 */
namespace LanbeVik
{
    public class ItemPedidoEnvio
    {
        public int IdProduto { get; set; }
        public string Obs { get; set; }
        public int QuantidadePedida { get; set; }
    }
}
