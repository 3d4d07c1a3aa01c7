/*
 * Each test first puts the server and app into a known state through Cenario, then acts on the
 * screen through Passos and checks the screen text, the alerts or the static order list. Server
 * data is changed through the mudar callback before the app loads. App statics are set in
 * antesDeCarregar, because Reiniciar zeroes every static before it runs that callback.
 */
using LanbeVik.Plataforma;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>Cardápio, busca e detalhe do produto</summary>
    public class CardapioTests
    {
        [Fact]
        public void CardapioAgrupadoPorTituloNaOrdemDaLista()
        {
            Cenario.Iniciar();
            Passos.Aba("Cardápio");
            // The expected screen text lists each group heading after "#" and each product as name
            // | price | description, in the order the server list gives them.
            Passos.Ver("# Temaki\n- Temaki de salmão | R$15 | Cone de alga com salmão\n- Temaki de frango | R$14 | Cone de alga com frango\n"
                + "# Sushi - Tradicionais\n- Sushi de salmão | R$3 | Arroz e salmão fresco\n- Hot roll | R$2 | Empanado com cream cheese\n"
                + "# Sashimi\n- Sashimi de atum | R$4 | Fatias de atum\n# Sopa\n- Missoshiru | R$6 | 1 unidade\n# Bebidas\n- Refrigerante lata | R$5 | 1 unidade");
        }

        [Fact]
        public void ClienteLogadoSabeQueEstaFechado()
        {
            // The restaurant is marked closed in the server data, and loading is held back so that
            // Reiniciar can set the login flag.
            Cenario.Iniciar(mudar: d => d["restaurante"]["EstaAberto"] = false, carregar: false);
            // A flag set before Reiniciar would be lost, because ZerarEstaticos runs first;
            // antesDeCarregar runs after it and before the app loads.
            Cenario.Reiniciar(antesDeCarregar: () => Aplicativo.ClienteFb.EstaLogado = true);
            // Alerta returns the whole alert text starting with the title, so Contains checks the
            // message part.
            Assert.Contains("Fechado agora, abrimos às 18h", Passos.Alerta("Desculpe, estamos fechados"));
        }

        [Fact]
        public void ClienteComDescontoRecebeOValor()
        {
            Cenario.Iniciar(carregar: false);
            var id = Cenario.CadastrarEmail("ana@exemplo.com");
            // The id comes from a customer registered and validated through the service, so the
            // server knows which discount belongs to it.
            Cenario.Reiniciar(antesDeCarregar: () => Aplicativo.ClienteFb.IdCliente = id);
            Assert.Equal("Parabéns! | Você ganhou R$5 em descontos hoje, faça seu pedido e aproveite!", Passos.Alerta("Parabéns!"));
        }

        [Fact]
        public void FalhaAoBaixarAvisaETentaDeNovoEm3Segundos()
        {
            Cenario.Iniciar();
            Cenario.Servidor.Parar();
            // The server is down, so pushing a fresh menu page makes its download fail and raise
            // the error alert.
            Telefone.Executar(() => View.NavegacaoPage.NavegacaoAtual.PushAsync(new CardapioPage(MasterPage._instance)));
            Passos.Alerta("Erro ao obter cardápio");
            Cenario.ReligarServidor();
            // After 1.5 s the menu must still be missing, and it must appear within the next 5 s,
            // so the retry comes some time after the server is back.
            Thread.Sleep(1500);
            Passos.NaoVer("# Temaki");
            Passos.Ver("# Temaki", 5);

            // Depois de um download que falhou, a lista do cardápio é baixada de novo
            Restaurante.InfoGetCardapio.Status = -1;
            // With Status at -1 after a failed download, a new Restaurante must fetch again; 7 is
            // the seven products shown in the first test.
            Aplicativo.Restaurante = new Restaurante();
            var lista = Restaurante.GetListCardapioAsync();
            Assert.True(lista.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal(7, lista.Result.Count);
        }

        [Fact]
        public void BuscaFiltraEVoltaAoCardapioTodo()
        {
            Cenario.Iniciar();
            Passos.Aba("Cardápio");
            Passos.Ver("# Bebidas");
            // "FRANGO" in capitals matches "frango", so the search ignores case.
            Passos.Digitar("Pesquisar", "FRANGO");
            Passos.Ver("<FRANGO>\n# Temaki\n- Temaki de frango | R$14 | Cone de alga com frango");
            Passos.NaoVer("salmão");
            // "tradicionais" appears only in a group title, and the whole group shows, so titles
            // are searched as well as product names.
            Passos.Digitar("Pesquisar", "tradicionais");
            Passos.Ver("# Sushi - Tradicionais\n- Sushi de salmão | R$3 | Arroz e salmão fresco\n- Hot roll");
            Passos.NaoVer("# Temaki");
            Passos.Digitar("Pesquisar", "");
            Passos.Ver("# Temaki");
            Passos.Ver("# Bebidas");
        }

        [Fact]
        public void ProdutoEntraNoPedidoComQuantidadeEObservacao()
        {
            Cenario.Iniciar();
            Passos.Aba("Cardápio");
            // The detail page starts at the minimum of 2: 2 × R$3 = R$6, and 2 portions show as 4
            // units.
            Passos.Escolher<Produto>(p => p.nome == "Sushi de salmão");
            Passos.Ver("Sushi - Tradicionais\nSushi de salmão\nArroz e salmão fresco\n4 unidades\nValor unitário: R$3\nMínimo de 2 unidades\n<R$ 6>\n<- 2 +>");

            var stepper = Passos.Achar<Stepper>(s => true);
            Telefone.Executar(() => stepper.Value = 3);
            // At 3, the total is 3 × R$3 = R$9 and the unit count is 6.
            Passos.Ver("6 unidades\nValor unitário: R$3\nMínimo de 2 unidades\n<R$ 9>\n<- 3 +>");
            var observacao = Passos.Achar<Editor>(e => true);
            Telefone.Executar(() => observacao.Text = "sem wasabi");
            Passos.TocarNaBarra("+ Adicionar ao pedido");

            Passos.Esperar(() => Telefone.PaginaAtual is CardapioPage);
            // Pedido.ListaProdutos is static and zeroed by Reiniciar, so only this item can be in
            // it.
            var item = Assert.Single(Pedido.ListaProdutos);
            Assert.Equal(("Sushi de salmão", 3, "sem wasabi"), (item.Item.nome, item.Quantidade, item.Observacao));
        }
    }
}
