/*
 * UI scenario tests for the login flows, each starting from Cenario.Iniciar and driving the app
 * through Passos calls that tap, type and wait on the Telefone's current page. The helpers build
 * on each other: AbrirLogin reaches LoginPage from the order tab, EntrarComEmail fills and submits
 * the email form, and MenuComNome waits for the master page and checks the menu greeting. Server
 * state is prepared before the app acts, through Cenario.Caixa requests, CadastrarEmail,
 * PostarPedido or SalvarCadastro. Cenario.Servidor.Parar with ReligarServidor simulates losing and
 * regaining the connection. Results are checked on screen, in Cenario.SaidaDoServidor and in
 * app-wide state such as Aplicativo.ClienteFb.
 */
using LanbeVik.Plataforma;
using LanbeVik.View;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>Login pelo Facebook e por email, cadastro, senha esquecida e login salvo</summary>
    public class LoginTests
    {
        /// <summary>Meu Pedido, Finalizar sem login: abre o LoginPage</summary>
        static void AbrirLogin()
        {
            // With no one logged in, Finalizar on the order tab leads to LoginPage, and the wait
            // blocks until navigation lands there.
            Passos.Aba("Meu Pedido");
            Passos.TocarNaBarra("Finalizar");
            Passos.Esperar(() => Telefone.PaginaAtual is LoginPage);
        }

        /// <summary>No LoginPage: entrar usando email, com o email e a senha da Carla</summary>
        internal static void EntrarComEmail()
        {
            // Expects LoginPage to be current and fills fields found by their labels; the
            // credentials match the account the callers register beforehand, and the caller waits
            // on the outcome.
            Passos.Tocar("Entre usando email");
            Passos.Digitar("Email", "carla@exemplo.com");
            Passos.Digitar("Senha", "segredo1");
            Passos.Tocar("Entrar");
        }

        static void MenuComNome(string nome)
        {
            // Both conditions are required: LoginPage must be gone and a MasterPage must be among
            // the pages on screen before the menu is opened and its greeting is checked.
            Passos.Esperar(() => !(Telefone.PaginaAtual is LoginPage) && Telefone.PaginasNaTela().Any(p => p is MasterPage));
            Passos.AbrirMenu();
            Passos.Ver("Bem vindo, " + nome + "!");
        }

        [Fact]
        public void FacebookClienteNovoCompletaOCadastro()
        {
            Cenario.Iniciar();
            // Facebook account used by the simulated login; its registration is not completed
            // beforehand, so the app shows the completion form asking for phone and email.
            Telefone.UsuarioFacebook = "100002";
            AbrirLogin();
            Passos.Tocar("Entrar/Cadastrar usando facebook");
            Passos.Ver("Bem vindo, Bruno!");
            Passos.Ver("Adicione seu celular para continuar");
            Passos.Ver("Adicione seu email\n<seunome@dominio.com>");

            // The completion form checks email before phone: the empty email is rejected first,
            // and only with a valid email is the empty phone rejected.
            Passos.Tocar("Enviar");
            Passos.Alerta("Email inválido");
            Passos.Digitar("seunome@dominio.com", "bruno@exemplo.com");
            Passos.Tocar("Enviar");
            Passos.Alerta("Telefone inválido");
            Passos.Digitar("DDD", "22");
            Passos.Digitar("Número", "998887766");
            // Stopping the server makes a valid submission fail with Erro; after the restart the
            // same tap succeeds without retyping, so the form keeps its data across a failed send.
            Cenario.Servidor.Parar();
            Passos.Tocar("Enviar");
            Passos.Alerta("Erro");
            Cenario.ReligarServidor();
            Passos.Tocar("Enviar");
            Passos.Ver("Tudo pronto!");
            MenuComNome("Bruno");
            // The server output records the completed registration for client 1, with DDD 22 and
            // number 998887766 joined into one phone string.
            Assert.Contains("cadastro do cliente 1: 22998887766 bruno@exemplo.com", Cenario.SaidaDoServidor);
            Assert.True(Aplicativo.ClienteFb.EstaLogado);
        }

        [Fact]
        public void FacebookComCadastroCompletoVoltaDireto()
        {
            Cenario.Iniciar();
            // Completing this account's registration on the server first makes the Facebook login
            // skip the completion form and land on CarrinhoPage or PromocaoPage.
            Cenario.Caixa("/jsonwebservice/completa_cadastro_facebook.php?facebook=100001&telefone=22911112222&email=ana@exemplo.com");
            AbrirLogin();
            Passos.Tocar("Entrar/Cadastrar usando facebook");
            Passos.Esperar(() => Telefone.PaginaAtual is CarrinhoPage || Telefone.PaginaAtual is PromocaoPage);
            Passos.NaoVer("Adicione seu celular");
            MenuComNome("Ana");
        }

        [Fact]
        public void CadastroPorEmail()
        {
            Cenario.Iniciar();
            AbrirLogin();
            // Each submit reveals one validation at a time, in this order: blank fields while
            // Repita a senha is empty, email format, DDD, phone length, then password match.
            Passos.Tocar("Cadastre-se usando email");
            Passos.Digitar("Nome completo", "Davi Reis");
            Passos.Digitar("DDD", "22");
            Passos.Digitar("Número", "998887766");
            Passos.Digitar("Email", "davi.exemplo.com");
            Passos.Digitar("Senha", "segredo1");
            Passos.Tocar("Enviar");
            Passos.Alerta("Campo(s) em branco");
            Passos.Digitar("Repita a senha", "segredo2");
            Passos.Tocar("Enviar");
            Passos.Alerta("Email inválido");
            Passos.Digitar("Email", "davi@exemplo.com");
            // A one-digit DDD is rejected, while the three-digit 022 typed next gets past the DDD
            // check.
            Passos.Digitar("DDD", "2");
            Passos.Tocar("Enviar");
            Passos.Alerta("DDD inválido");
            Passos.Digitar("DDD", "022");
            // A ten-digit number is rejected, while the eight-digit 98887766 passes and leaves
            // only the password mismatch.
            Passos.Digitar("Número", "9988877665");
            Passos.Tocar("Enviar");
            Passos.Alerta("Telefone inválido");
            Passos.Digitar("Número", "98887766");
            Passos.Tocar("Enviar");
            Passos.Alerta("Senhas não conferem");
            Passos.Digitar("Repita a senha", "segredo1");
            Passos.Tocar("Enviar");
            Passos.Ver("Cadastro realizado! Enviamos para davi@exemplo.com um link para validar seu email.");
            Passos.Ver("(Já verifiquei. Entrar)");
            // The server output shows that a validation link was generated; the registration alone
            // leaves the email unvalidated.
            Assert.Contains("validaemail.aspx?codigo=", Cenario.SaidaDoServidor);
        }

        [Fact]
        public void LoginPorEmail()
        {
            Cenario.Iniciar();
            // Registering through this Caixa request leaves the email unvalidated, so the first
            // login is refused with the not-validated message.
            Cenario.Caixa("/jsonwebservice/cadastraemail.aspx?email=carla@exemplo.com&nome=Carla&telefone=22999990000&senha=segredo1");
            AbrirLogin();
            EntrarComEmail();
            Passos.Ver("Email ainda não validado. Verifique sua caixa de entrada do email");

            // After CadastrarEmail the login is accepted with the right password; the form stays
            // filled, so only the password is retyped.
            Cenario.CadastrarEmail();
            Passos.Digitar("Senha", "errada");
            Passos.Tocar("Entrar");
            Passos.Ver("Usuário ou senha incorreto");

            Passos.Digitar("Senha", "segredo1");
            Passos.Tocar("Entrar");
            Passos.Viu("Bem vindo, Carla!");
            Passos.Esperar(() => Telefone.PaginaAtual is CarrinhoPage);
            Assert.True(Aplicativo.ClienteFb.EstaLogado);

            // Depois de sair, o formulário volta preenchido
            Passos.AbrirMenu();
            // Logging out keeps the credentials: reopening the email form shows the email in the
            // first Entry and the password in the second.
            Passos.Menu("Sair");
            Passos.Alerta("As mudanças só teram efeito");
            AbrirLogin();
            Passos.Tocar("Entre usando email");
            // Telefone.Executar runs the lambda on the UI thread and returns its value, so the
            // Entry texts are read there.
            Assert.Equal(("carla@exemplo.com", "segredo1"), Telefone.Executar(() =>
            {
                var entradas = Passos.Elementos().OfType<Entry>().ToList();
                return (entradas[0].Text, entradas[1].Text);
            }));
        }

        [Fact]
        public void LoginComPedidoAbertoVaiParaMeusPedidos()
        {
            Cenario.Iniciar();
            var id = Cenario.CadastrarEmail();
            // An order already posted for this client makes the email login go to
            // AguardaPedidoPage instead of the menu and sets PedidoPendente.
            Cenario.PostarPedido("{\"IdCliente\":\"" + id + "\",\"ReceberEmCasa\":false,\"ValorTotalPedido\":\"30\"}");
            AbrirLogin();
            EntrarComEmail();
            Passos.Esperar(() => Telefone.PaginaAtual is AguardaPedidoPage);
            Assert.True(Aplicativo.PedidoPendente.Pendente);

            // Sem resposta do servidor, a verificação do pedido aberto espera por ela
            Passos.Voltar();
            // The pushed ContentPage becomes the current page before MoverParaPagina runs; the
            // half-second sleep lets its request hit the stopped server before the restart, and
            // CarrinhoPage appears only afterwards.
            Telefone.Executar(() => NavegacaoPage.NavegacaoAtual.PushAsync(new ContentPage { Title = "Login" }));
            Cenario.Servidor.Parar();
            Telefone.Executar(() => new Control.ControleConfiguracaoAutenticacaoApp().MoverParaPagina());
            Thread.Sleep(500);
            Cenario.ReligarServidor();
            Passos.Esperar(() => Telefone.PaginaAtual is CarrinhoPage);
        }

        [Fact]
        public void EsqueciMinhaSenha()
        {
            Cenario.Iniciar();
            Cenario.CadastrarEmail();
            AbrirLogin();
            Passos.Tocar("Entre usando email");
            // Tapping Esqueci minha senha with the email empty only raises an alert; once an email
            // is typed, the server sends the stored password, as its output shows.
            Passos.Tocar("Esqueci minha senha");
            Passos.Alerta("Email em branco");
            Passos.Digitar("Email", "carla@exemplo.com");
            Passos.Tocar("Esqueci minha senha");
            Passos.Ver("Enviamos sua senha para carla@exemplo.com.");
            Assert.Contains("email para carla@exemplo.com: sua senha é segredo1", Cenario.SaidaDoServidor);
        }

        /// <summary>Cliente do Facebook com o token guardado no servidor e o cadastro salvo no aparelho</summary>
        static void CadastroFacebookSalvo(string usuario, bool completo)
        {
            // Reads the client id from the JSON reply of the Facebook registration check, stores a
            // Facebook token for that client, and when completo is true also fills in the phone.
            var verificacao = System.Text.Json.Nodes.JsonNode.Parse(Cenario.Caixa("/jsonwebservice/verificacadastrofacebook.aspx?restaurante=1&facebook=" + usuario));
            var id = (string)verificacao["IdCliente"];
            Cenario.Caixa($"/jsonwebservice/UpdateFacebookToken.aspx?cliente={id}&restaurante=1&token={Cenario.TokenFacebook(usuario)}&dataexp=01/01/2030");
            if (completo) Cenario.Caixa($"/jsonwebservice/completa_cadastro_facebook.php?facebook={usuario}&telefone=22911112222");
            // Saving a cadastro with LoginFacebook true on the device makes the next
            // Cenario.Reiniciar run the saved Facebook login instead of starting logged out.
            Cenario.SalvarCadastro("{\"IdCliente\":\"" + id + "\",\"LoginFacebook\":true}");
        }

        [Fact]
        public void LoginSalvoDoFacebook()
        {
            // mudar marks the restaurant closed and carregar false skips the normal start, so the
            // saved login is created first and the restart exercises it; the closed alert shows
            // and the login still succeeds.
            Cenario.Iniciar(mudar: d => d["restaurante"]["EstaAberto"] = false, carregar: false);
            CadastroFacebookSalvo("100001", completo: true);
            Cenario.Reiniciar();
            Assert.Contains("Fechado agora, abrimos às 18h", Passos.Alerta("Desculpe, estamos fechados"));
            MenuComNome("Ana");
            Assert.Equal("100001", Aplicativo.ClienteFb.Id);
        }

        [Fact]
        public void LoginSalvoDoFacebookIncompletoSai()
        {
            Cenario.Iniciar(carregar: false);
            CadastroFacebookSalvo("100002", completo: false);
            // With esperarInicio false, the saved but incomplete Facebook registration ends on
            // LoginPage and the saved configuration file is left empty.
            Cenario.Reiniciar(esperarInicio: false);
            Passos.Ver("(Entrar/Cadastrar usando facebook)");
            Assert.IsType<LoginPage>(Telefone.Executar(() => Telefone.PaginaAtual));
            Assert.Equal("", new SaveAndLoad().LoadText("configapp.json"));
        }

        [Fact]
        public void GraphFacebookSetCliente()
        {
            Cenario.Iniciar(carregar: false);
            var token = Cenario.TokenFacebook("100001");
            // The waiter is created before SetCliente so it sees the Graph request; Assert.Same
            // requires the result captured within 5 seconds to be the very object SetCliente
            // returns.
            var espera = Controle.EsperaGraphFacebook();
            var info = GraphFacebook.SetCliente(token);
            Assert.Same(info.Result, espera.Wait(5000) ? espera.Result : null);
            // A known token gives status 1 and fills ClienteFb from the profile; an unknown token
            // gives status -1.
            Assert.Equal(1, info.Result.Status);
            Assert.Equal(("Ana", "Souza", "ana@exemplo.com", "100001"), (Aplicativo.ClienteFb.Nome, Aplicativo.ClienteFb.Sobrenome, Aplicativo.ClienteFb.Email, Aplicativo.ClienteFb.Id));
            Assert.True(Aplicativo.ClienteFb.PermissaoEmail);

            Assert.Equal(-1, GraphFacebook.SetCliente("desconhecido").Result.Status);
        }

        [Fact]
        public void BotaoDoMenuNoIOS()
        {
            Cenario.Iniciar(carregar: false);
            Cenario.CadastrarEmail();
            // On iOS the master page carries exactly one toolbar item; activated while logged out
            // it asks for login and opens LoginPage, and after login it opens the menu with the
            // greeting and order history entry.
            Telefone.iOS = true;
            Cenario.Reiniciar();
            var botao = Telefone.Executar(() => Telefone.PaginasNaTela().OfType<MasterPage>().Single().ToolbarItems.Single());
            Telefone.Executar(() => ((IMenuItemController)botao).Activate());
            Passos.Alerta("Faça o login.");
            Passos.Esperar(() => Telefone.PaginaAtual is LoginPage);

            EntrarComEmail();
            Passos.Esperar(() => Telefone.PaginaAtual is PromocaoPage);
            Telefone.Executar(() => ((IMenuItemController)botao).Activate());
            Passos.Ver("Bem vindo, Carla!");
            Passos.Ver("- Pedidos realizados");
        }
    }
}
