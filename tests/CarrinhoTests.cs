/*
 * The test builds an order from two menu products and one promotion item. It then checks the
 * totals, the two lists, and removal after a confirmation prompt. Adicionar leaves the stepper
 * untouched, so each product goes in at its minimum quantity.
 */
using LanbeVik.Plataforma;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>Meu Pedido: valores, listas e remoção de itens</summary>
    public class CarrinhoTests
    {
        /// <summary>Escolhe o produto no cardápio e o adiciona com a quantidade mínima</summary>
        public static void Adicionar(string nome)
        {
            Passos.Aba("Cardápio");
            Passos.Escolher<Produto>(p => p.nome == nome);
            Passos.TocarNaBarra("+ Adicionar ao pedido");
            Passos.Esperar(() => Telefone.PaginaAtual is CardapioPage);
        }

        [Fact]
        public void ValoresListasERemocao()
        {
            Cenario.Iniciar("COMBINADO", carregar: false);
            var id = Cenario.CadastrarEmail("ana@exemplo.com");
            Cenario.Reiniciar(antesDeCarregar: () => Aplicativo.ClienteFb.IdCliente = id);
            // Sushi at its minimum of 2 costs R$6 and Hot roll at 1 costs R$2.
            Adicionar("Sushi de salmão");
            Adicionar("Hot roll");
            Passos.Aba("Promoção");
            // The promotion row's entry is found through its BindingContext, because it has no
            // placeholder.
            var entrada = Passos.Achar<Entry>(e => e.BindingContext is ItemPromocao i && i.nome == "Sashimi de atum");
            Telefone.Executar(() => entrada.Text = "10");
            Passos.TocarNaBarra("Confirmar promoção");
            Passos.Ver("Promoção inserida!");

            Passos.Aba("Meu Pedido");
            // Worked totals: 6 + 2 = 8, and 8 + 20 − 5 = 23.
            Passos.Ver("Valor do Pedido: R$8\nCombinado do dia: R$20\nDesconto: R$5\nTotal (sem taxa de entrega): R$23\nItens do cardápio (2)");
            Passos.Ver("Sushi de salmão | 2 Unidade(s)");
            Passos.Ver("Hot roll | 1 Unidade(s)");
            Passos.Ver("Itens da promoção (1)");
            Passos.Ver("Sashimi de atum | 10 Unidade(s)");

            // The queued false answers "no" to the remove prompt, so the list keeps two items.
            Passos.Responder(false);
            Passos.Escolher<ItemPedido>(i => i.Item.nome == "Hot roll");
            Passos.Alerta("Deseja remover o item Hot roll | 1 Unidade(s) do pedido?");
            Assert.Equal(2, Pedido.ListaProdutos.Count);

            // With no answer queued, this selection removes the item: 6 + 20 − 5 = 21.
            Passos.Escolher<ItemPedido>(i => i.Item.nome == "Hot roll");
            Passos.Ver("Valor do Pedido: R$6\nCombinado do dia: R$20\nDesconto: R$5\nTotal (sem taxa de entrega): R$21\nItens do cardápio (1)");
            Passos.NaoVer("Hot roll");

            // A promotion item can't be removed from this list; touching it only gives a notice.
            Passos.Escolher<ItemPromocao>(i => i.nome == "Sashimi de atum");
            Assert.Equal("Aviso | Acesse a aba de promoção para editar este item", Passos.Alerta("Aviso"));
        }
    }
}
