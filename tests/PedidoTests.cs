/*
 * UI scenario tests for checking out an order: the checks behind Finalizar, the confirmation form,
 * sending, tracking the restaurant's answer, the order history and the profile page. PedidoPronto
 * logs in with the saved email account, adds two items through CarrinhoTests.Adicionar and stays
 * on the order tab. Most tests then call Finalizar and, for a delivery, ConfirmarEntrega to fill
 * and submit the form. Cenario.Caixa requests act as the restaurant side, opening it or accepting
 * and refusing orders, while Cenario.SaidaDoServidor exposes what the app sent. Stopping and
 * restarting the server covers the offline paths.
 */
using LanbeVik.Plataforma;
using LanbeVik.View;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>Finalizar, confirmação, envio e acompanhamento do pedido, meus pedidos e perfil</summary>
    public class PedidoTests
    {
        /// <summary>Cliente logado com dois temakis (R$29) no pedido, na aba Meu Pedido</summary>
        static void PedidoPronto(Action<System.Text.Json.Nodes.JsonObject> mudar = null)
        {
            // mudar is handed to the login setup to edit the scenario data, for example to mark
            // the restaurant closed or to set a minimum version.
            Cenario.EntrarComEmailSalvo(mudar: mudar);
            CarrinhoTests.Adicionar("Temaki de salmão");
            CarrinhoTests.Adicionar("Temaki de frango");
            Passos.Aba("Meu Pedido");
            Passos.LimparAlertas();
        }

        static void Finalizar()
        {
            Passos.TocarNaBarra("Finalizar");
        }

        static void ConfirmarEntrega(string bairro = "Centro")
        {
            // Fills change, district, street and number for a home delivery and submits; the
            // Centro default is sent upper-cased as CENTRO, as EnviaEAcompanhaPedidoAceito checks.
            Passos.Esperar(() => Telefone.PaginaAtual is ConfirmacaoPedidoPage);
            Passos.Digitar("Troco em R$", "50");
            Passos.Digitar("Bairro", bairro);
            Passos.Digitar("Logradouro", "Rua das Palmeiras");
            Passos.Digitar("Nº", "42");
            Passos.Tocar("Finalizar compra");
        }

        [Fact]
        public void FinalizarPedeLoginEValorMinimo()
        {
            // Three checks run in order: without login Finalizar goes to LoginPage, a cart with
            // only the Hot roll raises the R$20 minimum alert, and adding the two temakis reaches
            // the confirmation page.
            Cenario.Iniciar();
            Passos.Aba("Meu Pedido");
            Finalizar();
            Passos.Esperar(() => Telefone.PaginaAtual is LoginPage);

            Cenario.EntrarComEmailSalvo();
            CarrinhoTests.Adicionar("Hot roll");
            Passos.Aba("Meu Pedido");
            Finalizar();
            Assert.Equal("Valor mínimo do pedido | Seu pedido precisa ser de no mínimo R$20.", Passos.Alerta("Valor mínimo do pedido"));
            CarrinhoTests.Adicionar("Temaki de salmão");
            CarrinhoTests.Adicionar("Temaki de frango");
            Passos.Aba("Meu Pedido");
            Finalizar();
            Passos.Esperar(() => Telefone.PaginaAtual is ConfirmacaoPedidoPage);
        }

        [Fact]
        public void FinalizarComRestauranteFechadoPerguntaDeNovo()
        {
            // With the restaurant marked closed, each Finalizar first asks the server for its
            // state: the first reply keeps it closed, the stopped server yields Erro, and once
            // Caixa opens it the checkout proceeds.
            PedidoPronto(d => d["restaurante"]["EstaAberto"] = false);
            Finalizar();
            Passos.Alerta("Verificando estado do restaurante.");
            Assert.Equal("Desculpe, estamos fechados | Fechado agora, abrimos às 18h", Passos.Alerta("Desculpe, estamos fechados"));

            // Sem conexão ao perguntar
            Cenario.Servidor.Parar();
            Finalizar();
            Passos.Alerta("Verificando estado do restaurante.");
            Passos.Alerta("Erro");
            Cenario.ReligarServidor();
            Cenario.Caixa("/caixa/funcionamento?aberto=true");
            Finalizar();
            Passos.Alerta("Verificando estado do restaurante.");
            Passos.Esperar(() => Telefone.PaginaAtual is ConfirmacaoPedidoPage);
        }

        [Fact]
        public void FinalizarPedeAtualizacao()
        {
            // Even with the restaurant opened through Caixa, the VersaoMinima set in the data
            // blocks the checkout with the update alert and leaves the app on CarrinhoPage.
            PedidoPronto(d => { d["restaurante"]["EstaAberto"] = false; d["VersaoMinima"] = "01.01.2020"; });
            Cenario.Caixa("/caixa/funcionamento?aberto=true");
            Finalizar();
            Assert.Equal("Atualização necessária. | Atualize o aplicativo para fazer pedidos.", Passos.Alerta("Atualização necessária."));
            Assert.IsType<CarrinhoPage>(Telefone.Executar(() => Telefone.PaginaAtual));
        }

        [Fact]
        public void Confirmacao()
        {
            PedidoPronto();
            // A previous delivery order posted for this client supplies the last address that Usar
            // Último Endereço loads later in this test.
            Cenario.PostarPedido("{\"IdCliente\":\"" + Aplicativo.ClienteFb.IdCliente + "\",\"ReceberEmCasa\":true,\"Cidade\":\"Rio das Ostras\",\"Bairro\":\"COSTAZUL\",\"Logradouro\":\"Rua A\",\"NumeroLogradouro\":\"7\",\"DetalheEndereco\":\"casa 2\"}");
            Finalizar();
            Passos.Esperar(() => Telefone.PaginaAtual is ConfirmacaoPedidoPage);
            // The only Picker is the payment method; its items equal
            // Aplicativo.Restaurante.FormasPagamento, and choosing index 3 or 1 swaps the detail
            // field between the ticket and the card-brand entry.
            var picker = Passos.Achar<Picker>(p => true);
            Assert.Equal(Aplicativo.Restaurante.FormasPagamento, Telefone.Executar(() => picker.Items.ToArray()));
            Telefone.Executar(() => picker.SelectedIndex = 3);
            Passos.Ver("<Ticket Restaurante>\n<Ticket>");
            Telefone.Executar(() => picker.SelectedIndex = 1);
            Passos.Ver("<Cartão Crédito>\n<Bandeira do Cartão>");

            // Typing part of a district lists matching suggestions; choosing COSTAZUL adds a R$7
            // fee, so 29 + 7 = 36, while pickup sets the fee to 0 and hides the district and
            // last-address controls.
            Passos.Focar("Bairro");
            Passos.Digitar("Bairro", "cos");
            Passos.Tocar("COSTAZUL");
            Passos.Ver("Taxa de entrega: R$7 (COSTAZUL)\nValor total: R$36");
            Passos.Ver("<COSTAZUL>");
            Passos.Tocar("Retirar no Restaurante");
            Passos.Ver("Taxa de entrega: R$0 (Retirar no local)\nValor total: R$29");
            Passos.NaoVer("<COSTAZUL>");
            Passos.NaoVer("(Usar Último Endereço)");
            Passos.Tocar("Receber em Casa");
            Passos.Ver("(Usar Último Endereço)");

            // Loading the last address fills district, street and number from the previous order
            // and shows its address detail.
            Passos.Tocar("Usar Último Endereço");
            Passos.Ver("<COSTAZUL>\n<Rua A>\n<7>");
            Passos.Ver("Endereço Encontrado.");
            Passos.Ver("casa 2");

            // An empty number is rejected as blank; once it is restored and the district changed
            // to Lagoa, the submit fails the address lookup.
            Passos.Digitar("Nº", "");
            Passos.Tocar("Finalizar compra");
            Passos.Alerta("Campos em branco");
            Passos.Digitar("Nº", "7");
            Passos.Digitar("Bairro", "Lagoa");
            Passos.Digitar("Bandeira do Cartão", "Visa");
            Passos.Tocar("Finalizar compra");
            Passos.Alerta("Endereço não encontrado.");
        }

        [Fact]
        public void UltimoEnderecoNaoEncontrado()
        {
            // With no previous order for this client the lookup reports not found, and the stopped
            // server gives the same message.
            PedidoPronto();
            Finalizar();
            Passos.Tocar("Usar Último Endereço");
            Passos.Ver("Endereço Não Encontrado.");

            // Sem conexão
            Cenario.Servidor.Parar();
            Passos.Tocar("Usar Último Endereço");
            Passos.Ver("Endereço Não Encontrado.");
        }

        [Fact]
        public void RetirarNoRestauranteEnviaEmModal()
        {
            PedidoPronto();
            Finalizar();
            Passos.Tocar("Retirar no Restaurante");
            Passos.Digitar("Troco em R$", "50");
            // The answers given to Responder settle the confirmation dialogs of the two submits:
            // the first leaves the app on the confirmation page, the second sends the order.
            Passos.Responder(true, false);
            Passos.Tocar("Finalizar compra");
            Passos.Alerta("Esta ação não pode ser desfeita!");
            Assert.IsType<ConfirmacaoPedidoPage>(Telefone.Executar(() => Telefone.PaginaAtual));

            Passos.Tocar("Finalizar compra");
            // A pickup order's EnviaPedidoPage is shown modally, unlike the delivery case where
            // the modal stack stays empty.
            Passos.Esperar(() => Telefone.PaginaAtual is EnviaPedidoPage && Telefone.App.NavigationProxy.ModalStack.Count == 1);
            Passos.Ver("Pedido recebido! Aguardando o restaurante.");
            Assert.Contains("\"ReceberEmCasa\":false", Cenario.SaidaDoServidor);
        }

        [Fact]
        public void EnviaEAcompanhaPedidoAceito()
        {
            PedidoPronto();
            Finalizar();
            ConfirmarEntrega();
            Passos.Esperar(() => Telefone.PaginaAtual is EnviaPedidoPage && Telefone.App.NavigationProxy.ModalStack.Count == 0);
            Passos.Ver("Pedido recebido! Aguardando o restaurante.");
            // The sent JSON carries product ids in cart order, the district upper-cased, the typed
            // change as the payment description, and a R$5 fee for Centro that raises 29 to 34.
            var pedido = Cenario.SaidaDoServidor;
            foreach (var campo in new[] { "\"ListaItensPedido\":[{\"IdProduto\":4,\"Obs\":null,\"QuantidadePedida\":1},{\"IdProduto\":5", "\"Bairro\":\"CENTRO\"",
                "\"Logradouro\":\"Rua das Palmeiras\"", "\"NumeroLogradouro\":\"42\"", "\"FormaPagamento\":\"Dinheiro\"", "\"DescricaoFormaPagamento\":\"50\"",
                "\"ValorTaxaEntrega\":\"5\"", "\"ValorTotalPedido\":\"34\"", "\"DescontoCliente\":{\"Valor\":0", "\"Dispositivo\":\"Android\"", "\"ListaItensPromocao\":[]" })
                Assert.Contains(campo, pedido);

            // Accepting order 1 through Caixa turns the waiting message into the accepted one, and
            // the thank-you message with the waiting time appears within 10 seconds.
            Cenario.Caixa("/caixa/atender?pedido=1&aceitar=true");
            Passos.Ver("Pedido aceito pelo restaurante!");
            Passos.Ver("Agradecemos a preferência! Agora é só esperar. O pedido será finalizado em até 40 min ~ 60 min");
            Passos.Ver("Obrigado. Tempo de espera: 40 min ~ 60 min", 10);
            Passos.Tocar("Ver pedidos");
            Passos.Esperar(() => Telefone.PaginaAtual is AguardaPedidoPage);
            // Ver pedidos leaves a navigation stack of just MasterPage and AguardaPedidoPage.
            Assert.Equal(new[] { typeof(MasterPage), typeof(AguardaPedidoPage) },
                Telefone.Executar(() => NavegacaoPage.NavegacaoAtual.Navigation.NavigationStack.Select(p => p.GetType()).ToArray()));
            Passos.Ver("Pedido #1");

            // Com o pedido aceito esperando a entrega, não se finaliza outro
            Passos.Voltar();
            Passos.Aba("Meu Pedido");
            Finalizar();
            Passos.Alerta("Aguarde seu pedido");
        }

        [Fact]
        public void PedidoRecusadoVoltaAoMenu()
        {
            PedidoPronto();
            Finalizar();
            ConfirmarEntrega();
            Passos.Ver("Pedido recebido! Aguardando o restaurante.");
            // Refusing order 1 with a reason shows an alert ending with that reason and returns to
            // the master page; the next Finalizar reaches confirmation again, so a refused order
            // blocks no new one.
            Cenario.Caixa("/caixa/atender?pedido=1&aceitar=false&motivo=Sem%20entregador");
            Assert.EndsWith("Esta mensagem descreve o motivo: Sem entregador", Passos.Alerta("Pedido recusado.", 10));
            Passos.Esperar(() => Telefone.PaginasNaTela().Any(p => p is MasterPage) && !(Telefone.PaginaAtual is EnviaPedidoPage));
            Passos.Aba("Meu Pedido");
            Finalizar();
            Passos.Esperar(() => Telefone.PaginaAtual is ConfirmacaoPedidoPage);
        }

        [Fact]
        public void SemConexaoEnviaDeNovoEm5Segundos()
        {
            PedidoPronto();
            Finalizar();
            // The server is stopped after the confirmation page is reached, so only the send
            // fails; the retry succeeds after the restart, waited for up to 10 seconds.
            Cenario.Servidor.Parar();
            ConfirmarEntrega();
            Passos.Ver("Sem conexão. Enviaremos o pedido novamente em 5 segundos. Aguarde...");
            Cenario.ReligarServidor();
            Passos.Ver("Pedido recebido! Aguardando o restaurante.", 10);
        }

        [Fact]
        public void MeusPedidos()
        {
            Cenario.EntrarComEmailSalvo();
            // With the server down the history raises Erro ao obter pedidos; once restarted, an
            // empty history shows the no-orders message.
            Cenario.Servidor.Parar();
            Passos.Menu("Pedidos realizados");
            Passos.Alerta("Erro ao obter pedidos");
            Passos.Voltar();
            Cenario.ReligarServidor();
            Passos.Menu("Pedidos realizados");
            Passos.Ver("Você não realizou nenhum pedido até o momento.");
            Passos.Voltar();

            var id = Aplicativo.ClienteFb.IdCliente;
            // Order 1 is a delivery that is then refused and order 2 a pickup left pending, so the
            // history shows a red REJEITADO entry with its reason and a PENDENTE entry with
            // Acompanhar.
            Cenario.PostarPedido("{\"IdCliente\":\"" + id + "\",\"ReceberEmCasa\":true,\"Cidade\":\"Rio das Ostras\",\"Bairro\":\"CENTRO\",\"Logradouro\":\"Rua A\",\"NumeroLogradouro\":\"7\",\"ValorTotalPedido\":\"34\",\"FormaPagamento\":\"Dinheiro\",\"ListaItensPedido\":[{\"IdProduto\":4,\"QuantidadePedida\":2}],\"ListaItensPromocao\":[{\"IdProduto\":2,\"QuantidadePedida\":10}]}");
            Cenario.PostarPedido("{\"IdCliente\":\"" + id + "\",\"ReceberEmCasa\":false,\"ValorTotalPedido\":\"20\",\"FormaPagamento\":\"Ticket Restaurante\",\"ListaItensPedido\":[],\"ListaItensPromocao\":[]}");
            Cenario.Caixa("/caixa/atender?pedido=1&aceitar=false&motivo=Sem%20entregador");

            Passos.Menu("Pedidos realizados");
            Passos.Ver("Pedido #1");
            Passos.Ver("Valor R$34\nForma de pagamento: Dinheiro");
            Passos.Ver("Bairro: CENTRO\nLogradouro: Rua A\nNúmero: 7");
            Passos.Ver("REJEITADO\nMotivo: Sem entregador");
            Assert.Equal(Color.Red, Passos.Achar<Label>(l => l.Text == "REJEITADO").TextColor);
            Passos.Ver("Pedido #2");
            Passos.Ver("Retirar no Restaurante\nPENDENTE\n(Acompanhar)");

            // The first Ver detalhes button belongs to order 1 and is clicked through
            // IButtonController; the details list each item by quantity, category and name.
            Telefone.Executar(() => ((IButtonController)Passos.Elementos().OfType<Button>().First(b => b.Text == "Ver detalhes")).SendClicked());
            Passos.Ver("Produto do cardápio\n2 Unidades - Temaki - Temaki de salmão\nProduto de promoção\n10 Unidades - Sashimi - Sashimi de atum");
            Passos.Tocar("Voltar");
            Passos.Ver("Pedido #2");

            // Voltando à lista, o acompanhamento para
            Passos.Tocar("Acompanhar");
            Passos.Ver("PENDENTE ");
            Passos.Tocar("Voltar");
            Passos.Ver("PENDENTE\n(Acompanhar)");
            // Order 2 is accepted after tracking was left; after the 2.5 second pause the screen
            // has not switched to a details view, and tracking again shows APROVADO within 5
            // seconds.
            Cenario.Caixa("/caixa/atender?pedido=2&aceitar=true");
            Thread.Sleep(2500);
            Passos.NaoVer("Produto do cardápio");
            Passos.Tocar("Acompanhar");
            Passos.Ver("APROVADO", 5);
        }

        [Fact]
        public void InicioVoltaAoMenu()
        {
            // The order and the saved email registration exist before the restart, so the app
            // starts on AguardaPedidoPage, and Início leaves it for the master page.
            Cenario.Iniciar(carregar: false);
            var id = Cenario.CadastrarEmail();
            Cenario.PostarPedido("{\"IdCliente\":\"" + id + "\",\"ReceberEmCasa\":false,\"ValorTotalPedido\":\"20\",\"ListaItensPedido\":[],\"ListaItensPromocao\":[]}");
            Cenario.SalvarCadastroEmail(id);
            Cenario.Reiniciar(esperarInicio: false);
            Passos.Esperar(() => Telefone.PaginaAtual is AguardaPedidoPage);
            Passos.TocarNaBarra("Início");
            Passos.Esperar(() => Telefone.PaginasNaTela().Any(p => p is MasterPage) && !(Telefone.PaginaAtual is AguardaPedidoPage));
        }

        [Fact]
        public void Perfil()
        {
            Cenario.EntrarComEmailSalvo();
            // PerfilPage is pushed directly and shows the logged-in client's name, email and
            // phone; with no photo, the ImageCircle shows the default user image.
            Telefone.Executar(() => NavegacaoPage.NavegacaoAtual.PushAsync(new PerfilPage()));
            Passos.Ver("== Perfil ==\nCarla Dias\ncarla@exemplo.com\n22999990000");
            Assert.Equal("Uri: http://cdn.example/aplicativos_imagem/user-nopic.png", Passos.Achar<ImageCircle>(i => true).Source.ToString());
        }

        [Fact]
        public void EnderecoDaLocalizacaoNoIOS()
        {
            Cenario.Iniciar(carregar: false);
            Telefone.iOS = true;
            Cenario.Reiniciar();
            // The page is built and pushed on the UI thread before VerificaLocal; the ClienteFb
            // address is set afterwards and shown within 8 seconds, district upper-cased, so the
            // page reflects an address set after the check began.
            var pagina = Telefone.Executar(() => new ConfirmacaoPedidoPage());
            Telefone.Executar(() => NavegacaoPage.NavegacaoAtual.PushAsync(pagina));
            Telefone.Executar(() => pagina.VerificaLocal());
            Aplicativo.ClienteFb.Cidade = "Macaé";
            Aplicativo.ClienteFb.Bairro = "Centro";
            Aplicativo.ClienteFb.Rua = "Rua do Sol";
            Aplicativo.ClienteFb.IsEnderecoSet = true;
            Passos.Ver("<CENTRO>\n<Rua do Sol>", 8);
        }
    }
}
