/*
 * UI scenario tests for the day's promotion page, started with the COMBINADO or VARIADA scenario.
 * Quantidade and TextoDaQuantidade find an item's row as the Grid whose BindingContext is the
 * ItemPromocao with that nome, then write or read the single Entry inside its StackLayouts on the
 * UI thread. The tests check the running totals, the per-category limits and the
 * Pedido.EscolheuPromocao flag that confirming and cancelling toggle.
 */
using LanbeVik.Plataforma;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>A promoção do dia: COMBINADO, VARIADA e o filtro</summary>
    public class PromocaoTests
    {
        /// <summary>Digita a quantidade na linha do item da promoção</summary>
        static void Quantidade(string nome, string quantidade)
        {
            var linha = Passos.Achar<Grid>(g => g.BindingContext is ItemPromocao i && i.nome == nome);
            // Single throws unless the row holds exactly one Entry; setting Text raises the same
            // change handling as typing.
            Telefone.Executar(() => linha.Children.OfType<StackLayout>().SelectMany(s => s.Children).OfType<Entry>().Single().Text = quantidade);
        }

        static string TextoDaQuantidade(string nome)
        {
            var linha = Passos.Achar<Grid>(g => g.BindingContext is ItemPromocao i && i.nome == nome);
            return Telefone.Executar(() => linha.Children.OfType<StackLayout>().SelectMany(s => s.Children).OfType<Entry>().Single().Text);
        }

        [Fact]
        public void Combinado()
        {
            // Entering 4 and 2 gives 6 pieces for R$12, and adding 4 more reaches the 10-piece
            // minimum at R$20; confirming at 6 asks for 4 more and leaves the flag false.
            Cenario.Iniciar("COMBINADO");
            Passos.Ver("Mínimo de 10 peças\nPeças escolhidas: 0\nValor: R$0");
            Quantidade("Sushi de salmão", "4");
            Quantidade("Hot roll", "2");
            Passos.Ver("Peças escolhidas: 6\nValor: R$12");
            Passos.Ver("Sushi - Sushi de salmão\nArroz e salmão fresco\n8 Unidades Escolhidas\n<4>");

            Passos.TocarNaBarra("Confirmar promoção");
            Passos.Alerta("Itens insuficientes");
            Passos.Ver(", para completar a promoção adicione mais 4 item(ns).");
            Assert.False(Pedido.EscolheuPromocao);

            Quantidade("Sashimi de atum", "4");
            Passos.Ver("Peças escolhidas: 10\nValor: R$20");
            Passos.TocarNaBarra("Confirmar promoção");
            Passos.Ver("Promoção inserida!");
            Passos.Ver("[Cancelar promoção]");
            Assert.True(Pedido.EscolheuPromocao);
            Passos.TocarNaBarra("Cancelar promoção");
            Passos.Ver("[Confirmar promoção]");
            Assert.False(Pedido.EscolheuPromocao);

            Passos.TocarNaBarra("Confirmar promoção");
            Passos.Ver("Promoção inserida!");
            // Lowering a quantity after confirming drops the promotion: 4 + 2 + 3 = 9 pieces falls
            // under the minimum.
            Quantidade("Sashimi de atum", "3");
            Passos.Ver("[Confirmar promoção]");
            Passos.NaoVer("Promoção inserida!");
            Assert.False(Pedido.EscolheuPromocao);
        }

        [Fact]
        public void Variada()
        {
            // The Stepper sets how many promotions are ordered; each one includes 4 sushi, 1
            // temaki and 1 soup at R$40, so 2 doubles the counts and the price and sets Missoshiru
            // to 2.
            Cenario.Iniciar("VARIADA");
            Passos.Ver("Inclui 4 Sushi, 1 Temaki, 1 Sopa\nPeças escolhidas: 1\nValor: R$40");
            var stepper = Passos.Achar<Stepper>(s => true);
            Telefone.Executar(() => stepper.Value = 2);
            Passos.Ver("Inclui 8 Sushi, 2 Temaki, 2 Sopa\nPeças escolhidas: 2\nValor: R$80");
            Assert.Equal("2", TextoDaQuantidade("Missoshiru"));

            // With 8 sushi allowed, 5 + 4 exceeds by 1; the alert names the excess and the entry
            // resets to 0, after which 3 fits for 10 pieces in total.
            Quantidade("Sushi de salmão", "5");
            Quantidade("Hot roll", "4");
            Assert.StartsWith("Quantidade excedida. | Você tentou selecionar 1 Sushi a mais", Passos.Alerta("Quantidade excedida."));
            Passos.Esperar(() => TextoDaQuantidade("Hot roll") == "0");
            Quantidade("Hot roll", "3");
            Passos.Ver("Peças escolhidas: 10");

            // Going back to 1 with 8 sushi chosen is refused, and the ordered count stays 2.
            Telefone.Executar(() => stepper.Value = 1);
            Passos.Alerta("Quantidade excedida!");
            Assert.Equal(2, Restaurante.PromocaoDia.QuantidadePromocaoPedida);

            // Confirming still requires the 2 temakis, one of each added before it succeeds.
            Passos.TocarNaBarra("Confirmar Promoção");
            Passos.Alerta("Itens insuficientes");
            Passos.Ver("adicione mais 2 item(ns)");
            Quantidade("Temaki de salmão", "1");
            Quantidade("Temaki de frango", "1");
            Passos.TocarNaBarra("Confirmar Promoção");
            Passos.Ver("Promoção inserida!");
            Assert.True(Pedido.EscolheuPromocao);
        }

        [Fact]
        public void FiltroMostraSoOsItensComONome()
        {
            Cenario.Iniciar("VARIADA");
            // The filter matches item names ignoring case: temaki keeps both temakis and hides the
            // sushi and the soup.
            Passos.Digitar("Filtrar", "temaki");
            Passos.Ver("Temaki - Temaki de salmão");
            Passos.Ver("Temaki - Temaki de frango");
            Passos.NaoVer("Sushi - Hot roll");
            Passos.NaoVer("Missoshiru");

            // Depois de filtrar várias vezes, uma escolha recusada avisa uma vez só
            Passos.Digitar("Filtrar", "s");
            Passos.Digitar("Filtrar", "su");
            Passos.Digitar("Filtrar", "sushi");
            // 5 Sushi de salmão exceeds the 4 sushi allowed for a single promotion.
            Quantidade("Sushi de salmão", "5");
            Assert.Single(Telefone.Alertas, a => a.StartsWith("Quantidade excedida."));
        }
    }
}
