/*
 * Wire shape of one promotion item, filled by PedidoEnvio.ListaItensPromocao when the promotion
 * was chosen.
 */
namespace LanbeVik
{
    public class ItemPromocaoEnvio
    {
        public int IdProduto { get; set; }
        public int QuantidadePedida { get; set; }
        public int IdPromocao { get; set; }
    }
}
