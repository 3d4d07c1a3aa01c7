/*
 * These tests start the app from different server and device states and follow it to its first
 * page. They also drive the side menu and call App members directly. The server is stopped and
 * restarted on the same address to check that the app keeps retrying its downloads.
 */
using LanbeVik.Plataforma;
using LanbeVik.View;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>A partida do app, o menu lateral e as chamadas do App</summary>
    public class InicioTests
    {
        [Fact]
        public void CarregaEMostraAsAbasNaPromocao()
        {
            // Com o servidor fora do ar, o app fica na tela de carregamento
            Cenario.Iniciar(carregar: false);
            // The server is stopped before the app loads, so the loading text must still be there
            // 500 ms later.
            Cenario.Servidor.Parar();
            Cenario.Reiniciar(esperarInicio: false);
            Passos.Ver("Obtendo cardápio e promoções. Aguarde...");
            Thread.Sleep(500);
            Passos.Ver("Obtendo cardápio e promoções. Aguarde...");

            // Once the server is back, the app's retry reaches PromocaoPage, because the default
            // data runs the COMBINADO promotion every day.
            Cenario.ReligarServidor();
            Passos.Esperar(() => Telefone.PaginaAtual is PromocaoPage);
            var abas = Telefone.Executar(() => Telefone.PaginasNaTela().OfType<HomePage>().Single().Children.Select(p => p.Title).ToList());
            Assert.Equal(new[] { "Cardápio", "Promoção", "Meu Pedido" }, abas);
            Passos.Ver("Combinado do dia");
        }

        [Fact]
        public void RespostaEmBrancoDoServidorPedeDeNovo()
        {
            int falhas = 0;
            // Text with n markers splits into n + 1 parts. The first wait therefore needs 2
            // errors; once falhas is set, the next wait needs 3 more.
            void ServidorFalhou() => Passos.Esperar(() => Cenario.SaidaDoServidor.Split("erro:").Length > falhas + 2);

            // Promoção e restaurante respondem em branco (erro do servidor)
            Cenario.Iniciar(mudar: d => { d.Remove("Promocoes"); d.Remove("listPrecoBairro"); }, esperarInicio: false);
            ServidorFalhou();
            Cenario.Servidor.Parar();
            falhas = Cenario.SaidaDoServidor.Split("erro:").Length;
            // Só o restaurante
            Cenario.ReligarServidor(Cenario.Dados(mudar: d => d.Remove("listPrecoBairro")));
            ServidorFalhou();
            Cenario.Servidor.Parar();
            Cenario.ReligarServidor(Cenario.Dados());
            // Reaching PromocaoPage shows the app kept asking after both blank answers.
            Passos.Esperar(() => Telefone.PaginaAtual is PromocaoPage);
        }

        [Fact]
        public void SemPromocaoAbreNoCardapio()
        {
            // "NENHUMA" matches no promotion type, so every promotion gets no days.
            Cenario.Iniciar("NENHUMA");
            Assert.IsType<CardapioPage>(Telefone.Executar(() => Telefone.PaginaAtual));
        }

        [Fact]
        public void CadastroSalvoMostraOLoginPrimeiroEEntra()
        {
            Cenario.Iniciar(carregar: false);
            var id = Cenario.CadastrarEmail();
            Cenario.SalvarCadastroEmail(id);
            Cenario.Reiniciar(esperarInicio: false);
            // Right after loading, the saved registration puts LoginPage first, and the automatic
            // login then moves on.
            Assert.IsType<LoginPage>(Telefone.Executar(() => Telefone.PaginaAtual));
            Passos.Esperar(() => Telefone.PaginaAtual is PromocaoPage);
            Assert.True(Aplicativo.ClienteFb.EstaLogado);
            Assert.Equal("Carla", Aplicativo.ClienteFb.Nome);

            // O login termina antes de o restaurante, aberto, ter baixado: não se diz que está fechado
            Cenario.Iniciar(mudar: d => d.Remove("Promocoes"), carregar: false);
            Cenario.SalvarCadastroEmail(Cenario.CadastrarEmail());
            Cenario.Reiniciar(esperarInicio: false);
            Passos.Esperar(() => Aplicativo.ClienteFb.EstaLogado);
            Thread.Sleep(300);
            Cenario.Servidor.Parar();
            Cenario.ReligarServidor(Cenario.Dados());
            Passos.Esperar(() => Telefone.PaginaAtual is PromocaoPage);
            Assert.DoesNotContain(Telefone.Alertas, a => a.StartsWith("Desculpe, estamos fechados"));
        }

        [Fact]
        public void MenuLateral()
        {
            Cenario.EntrarComEmailSalvo();
            Passos.AbrirMenu();
            Passos.Ver("Bem vindo, Carla!");

            Passos.Menu("Sobre o app");
            Passos.Esperar(() => Telefone.PaginaAtual is AboutPage);
            Passos.Voltar();
            Passos.Menu("Pedidos realizados");
            Passos.Esperar(() => Telefone.PaginaAtual is AguardaPedidoPage);
            Passos.Voltar();

            // The first Sair is answered "no": the user stays logged in and the saved file is
            // kept.
            Passos.Responder(false);
            Passos.Menu("Sair");
            Passos.Alerta("Deseja mesmo sair?");
            Assert.True(Aplicativo.ClienteFb.EstaLogado);
            Assert.NotEqual("", new SaveAndLoad().LoadText("configapp.json"));

            // With no answer queued, Sair logs out and empties the saved registration.
            Passos.Menu("Sair");
            Passos.Alerta("As mudanças só teram efeito quando o aplicativo for reinicializado");
            Assert.False(Aplicativo.ClienteFb.EstaLogado);
            Assert.Null(Aplicativo.ClienteFb.IdCliente);
            Assert.Equal("", new SaveAndLoad().LoadText("configapp.json"));
        }

        [Fact]
        public void GetMainPageESuccessfulLoginAction()
        {
            Cenario.Iniciar(carregar: false);
            // With nothing saved, the root is MasterPage. After a registration is saved and the
            // statics are zeroed by SemApp, the root is LoginPage.
            Telefone.Executar(() => Assert.IsType<MasterPage>(((NavigationPage)App.Instance.GetMainPage()).RootPage));

            Cenario.SalvarCadastro("{\"IdCliente\":\"7\",\"LoginFacebook\":false}");
            Cenario.SemApp();
            Telefone.Executar(() => Assert.IsType<LoginPage>(((NavigationPage)App.Instance.GetMainPage()).RootPage));

            Cenario.Iniciar();
            Telefone.Executar(() => NavegacaoPage.NavegacaoAtual.PushAsync(new AboutPage()));
            Passos.Esperar(() => Telefone.PaginaAtual is AboutPage);
            // Called while AboutPage is on top, SuccessfulLoginAction still brings the app to
            // PromocaoPage.
            Telefone.Executar(() => App.Instance.SuccessfulLoginAction());
            Passos.Esperar(() => Telefone.PaginaAtual is PromocaoPage);
        }
    }
}
