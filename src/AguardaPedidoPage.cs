using System;
using System.Collections.Generic;

using Xamarin;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

using System.Threading.Tasks;

namespace LanbeVik
{
    /// <summary>
    /// A page whose Content is replaced several times during its life: spinner, order list, details
    /// of one order, and details again after a poll sees a new state.
    /// </summary>
    class AguardaPedidoPage : ContentPage
    {
        private List<PedidoEfetuado> listPedidos = new List<PedidoEfetuado>();
        // The pending order whose details are on screen; AtualizaPedidoPendente polls only while it stays
        private object acompanhamento;
        /// <summary>
        /// DetalhesPedido reassigns this field on every call, so it always refers to the state
        /// label of the most recently built details screen. The polling loop reads the field on
        /// each pass and writes its timestamp there.
        /// </summary>
        private Label lblDetalhesEstado = new Label()
        {
            Text = "",
            TextColor = Color.Black,
            FontSize = 14,
            FontAttributes = FontAttributes.Bold
        };

        /// <summary>
        /// Only builds the toolbar and a waiting view. The order download is left to OnAppearing,
        /// so it runs on every appearance of the page, not just once.
        /// </summary>
        public AguardaPedidoPage()
        {
            var todosPedidos = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Text = "Início",
            };
            // The "Início" item is created every time but added only when one of the two
            // conditions below holds.
            todosPedidos.Clicked += (object sender, EventArgs e) =>
            {
                View.NavegacaoPage.NavegacaoAtual.MoverParaMasterPage();
            };

            // Shown when there is a pending order and the app is set to offer the start button, or
            // when no master page instance exists yet, so the user has a way out of this page.
            if (Aplicativo.PedidoPendente.Pendente && Aplicativo.ExibeInicioPedidosRealizados)
            {
                ToolbarItems.Add(todosPedidos);
            }

            else if (MasterPage._instance == null)
            {
                ToolbarItems.Add(todosPedidos);
            }

            BackgroundColor = Color.FromHex("FF00762B");
            Title = "Meus Pedidos";
            Content = Aguarda();
        }

        //Esse método é como se fosse o "ouvinte" de eventos do SetContentView(), também existe o método "OnDisappearing()"
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs again whenever the page comes back into view. Any details screen that was open
            // is replaced by a fresh list.
            TodosPedidos();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing the token makes a running AtualizaPedidoPendente loop fail its reference
            // check on the next pass. It then returns without rebuilding content for a page that
            // is no longer shown.
            acompanhamento = null;
        }

        private StackLayout Aguarda()
        {
            StackLayout stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 10, 10, 10)
            };

            ActivityIndicator aguardando = new ActivityIndicator() { IsRunning = true };
            Label lblAguarde = new Label()
            {
                Text = "Baixando seus pedidos. Aguarde...",
                TextColor = Color.White,
                FontSize = 14,
                XAlign = TextAlignment.Center
            };

            stackPrincipal.Children.Add(aguardando);
            stackPrincipal.Children.Add(lblAguarde);

            return stackPrincipal;
        }

        /// <summary>
        /// Builds a notice from Aplicativo.PedidoPendente with its order date, service date and
        /// waiting time. Its only button leaves for the master page.
        /// </summary>
        public StackLayout StackPedidoPendente()
        {
            StackLayout stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 10, 10, 10)
            };

            stackPrincipal.Children.Add(GetStackLogo());

            Label lblEntendaCarrinho = new Label
            {
                Text = string.Format("Ops. Seu pedido ainda não foi finalizado. Ele foi pedido em {0} e atendido em {1}. O tempo de espera é de {2}",
                    Aplicativo.PedidoPendente.DataPedido,
                    Aplicativo.PedidoPendente.DataAtendido,
                    Aplicativo.PedidoPendente.TempoEspera),
                TextColor = Color.White,
                XAlign = TextAlignment.Center,
                FontSize = 14
            };

            Label lblVocePodeSair = new Label()
            {
                Text = string.Format("Você pode sair do aplicativo enquanto aguarda a chegada do pedido."),
                TextColor = Color.White,
                XAlign = TextAlignment.Center,
                FontSize = 12,
                FontAttributes = FontAttributes.Italic
            };

            //Aqui a imagem tem q ser de uma URL
            Image img = new Image
            {
                Source = ImageSource.FromUri(new Uri("http://pedidos.example/aplicativos_imagem/clock.png")),
                WidthRequest = 48,
                HeightRequest = 48,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 0.8
            };

            // The orange hex matches the accent used for order headers elsewhere on this page.
            Button btnEntendi = new Button
            {
                Text = "Entendi.",
                BackgroundColor = Color.FromHex("FFFF7B1E"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            btnEntendi.Clicked += BtnLogout_Clicked;

            stackPrincipal.Children.Add(lblEntendaCarrinho);
            stackPrincipal.Children.Add(img);
            stackPrincipal.Children.Add(lblVocePodeSair);
            stackPrincipal.Children.Add(btnEntendi);
            stackPrincipal.Children.Add(new Label() { });

            return stackPrincipal;
        }

        /// <summary>
        /// The master page is pushed first, and then this page is removed from the navigation
        /// stack, so Back from the master page does not return here.
        /// </summary>
        private async void BtnLogout_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(MasterPage.Instance);
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// async void, so callers (OnAppearing, the Voltar button) do not wait for it, and the UI
        /// keeps running during the request.
        /// </summary>
        private async void TodosPedidos()
        {
            // The token is cleared before the request. A details screen that is polling stops even
            // if the download below fails, and that screen is then left in place without further
            // updates.
            acompanhamento = null;
            Controle controle = new Controle();
            // The client id is appended to the query string as is.
            string stringPedidos = await controle.HttpGetString("https://pedidos.example/jsonwebservice/getpedidoscliente.aspx?cliente=" + Aplicativo.ClienteFb.IdCliente);

            // An empty or whitespace-only response counts as failure. The alert is shown and the
            // current Content, either the spinner or an earlier screen, stays as it was.
            if (string.IsNullOrWhiteSpace(stringPedidos))
            {
                await DisplayAlert("Erro ao obter pedidos", "Verifique sua conexão e tente novamente.", "Ok");
                return;
            }

            //Aqui vai vir lista com os pedidos
            listPedidos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PedidoEfetuado>>(stringPedidos);

            StackLayout stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 10, 10, 10)
            };

            Label lblVejaPedidos = new Label()
            {
                Text = "Veja e acompanhe seus pedidos.",
                TextColor = Color.White,
                FontSize = 14,
                XAlign = TextAlignment.Center
            };

            stackPrincipal.Children.Add(lblVejaPedidos);

            // The cards appear in the order the service returned them.
            foreach (PedidoEfetuado pedido in listPedidos)
            {
                stackPrincipal.Children.Add(PedidoStack(pedido));
            }

            // With no orders, the list holds only the header label, and its text is changed to say
            // so.
            if (listPedidos.Count == 0)
            {
                lblVejaPedidos.Text = "Você não realizou nenhum pedido até o momento.";
            }

            var scroll = new ScrollView
            {
                Content = stackPrincipal,
                Orientation = ScrollOrientation.Vertical
            };

            // Wrapping the cards in a ScrollView lets a long history scroll instead of being
            // clipped.
            this.Content = scroll;
        }

        /// <summary>
        /// Builds one card for the list. It repeats the first fields of DetalhesPedido but does not
        /// poll or list items.
        /// </summary>
        private StackLayout PedidoStack(PedidoEfetuado pedido)
        {
            StackLayout stackPrincipal = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromHex("FFF0F0F0")
            };

            Label lblPedido = new Label()
            {
                Text = string.Format("Pedido #{0}", pedido.IdPedido),
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };

            Label lblDataAtendida = new Label()
            {
                Text = string.Format("Data Atendida: {0}", pedido.DataAtendida),
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 14
            };

            Label lblTempoEspera = new Label()
            {
                Text = string.Format("Tempo de espera: {0}", pedido.TempoEsperaMaxAtual),
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 14
            };

            Label lblValor = new Label()
            {
                Text = string.Format("Valor R${0}", pedido.ValorTotalPedido),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblFP = new Label()
            {
                Text = string.Format("Forma de pagamento: {0}", pedido.FormaPagamento),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblDescFP = new Label()
            {
                Text = string.Format("{0}", pedido.DescricaoFormaPagamento),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblCidade = new Label()
            {
                Text = string.Format("Cidade: {0}", pedido.Cidade),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblBairro = new Label()
            {
                Text = string.Format("Bairro: {0}", pedido.Bairro),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblLogradouro = new Label()
            {
                Text = string.Format("Logradouro: {0}", pedido.Logradouro),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblNumeroLogradouro = new Label()
            {
                Text = string.Format("Número: {0}", pedido.NumeroLogradouro),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblDetalheEndereco = new Label()
            {
                Text = string.Format("Detalhes: {0}", pedido.DetalheEndereco),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblEstadoPedido = new Label()
            {
                Text = string.Format("{0}", pedido.EstadoPedido),
                TextColor = Color.Black,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };

            Label lblDescricaoEstadoPedido = new Label()
            {
                Text = string.Format("Motivo: {0}", pedido.DescricaoEstadoPedido),
                TextColor = Color.Black,
                FontSize = 14
            };

            var AcompanharPedido = new Button
            {
                Text = "Ver detalhes",
                TextColor = Color.Black,
                BackgroundColor = Color.FromHex("FFFF7B1E"),
                HeightRequest = 30
            };
            // Android gets a smaller button font to fit the 30-unit height request.
            if (Device.OS == TargetPlatform.Android)
            {
                AcompanharPedido.FontSize = 12;
            }

            // The lambda captures this card's pedido, so each card opens its own order's details
            // in place of the list.
            AcompanharPedido.Clicked += (object sender, EventArgs e) =>
            {
                Content = DetalhesPedido(pedido);
            };

            stackPrincipal.Children.Add(lblPedido);
            stackPrincipal.Children.Add(lblDataAtendida);
            stackPrincipal.Children.Add(lblTempoEspera);
            stackPrincipal.Children.Add(lblValor);
            stackPrincipal.Children.Add(lblFP);
            stackPrincipal.Children.Add(lblDescFP);
            stackPrincipal.Children.Add(lblCidade);
            // For pickup orders, the address lines are left out and the city label is reused to
            // say the order is collected at the restaurant.
            if (pedido.ReceberEmCasa)
            {
                stackPrincipal.Children.Add(lblBairro);
                stackPrincipal.Children.Add(lblLogradouro);
                stackPrincipal.Children.Add(lblNumeroLogradouro);
                stackPrincipal.Children.Add(lblDetalheEndereco);
            }
            else
            {
                lblCidade.Text = "Retirar no Restaurante";
            }
            stackPrincipal.Children.Add(lblEstadoPedido);
            // State strings are compared exactly, case included. Only "REJEITADO" shows the reason
            // line and turns the state red.
            if (pedido.EstadoPedido == "REJEITADO")
            {
                stackPrincipal.Children.Add(lblDescricaoEstadoPedido);
                lblEstadoPedido.TextColor = Color.Red;
            }
            // Only the button text changes for pending orders; both texts open the same details
            // screen.
            if (pedido.EstadoPedido == "PENDENTE")
            {
                AcompanharPedido.Text = "Acompanhar";
            }
            stackPrincipal.Children.Add(AcompanharPedido);

            return stackPrincipal;
        }

        /// <summary>
        /// Builds the full details of one order: the card fields, the state label held in
        /// lblDetalhesEstado, and the product and promotion item lists. AtualizaPedidoPendente
        /// calls it again to redraw after a state change.
        /// </summary>
        private ScrollView DetalhesPedido(PedidoEfetuado pedido)
        {
            StackLayout stackPrincipal = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromHex("FFF0F0F0")
            };

            Label lblPedido = new Label()
            {
                Text = string.Format("Pedido #{0}", pedido.IdPedido),
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };

            Label lblDataAtendida = new Label()
            {
                Text = string.Format("Data Atendida: {0}", pedido.DataAtendida),
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 14
            };

            Label lblTempoEspera = new Label()
            {
                Text = string.Format("Tempo de espera: {0}", pedido.TempoEsperaMaxAtual),
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 14
            };

            Label lblValor = new Label()
            {
                Text = string.Format("Valor R${0}", pedido.ValorTotalPedido),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblFP = new Label()
            {
                Text = string.Format("Forma de pagamento: {0}", pedido.FormaPagamento),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblDescFP = new Label()
            {
                Text = string.Format("{0}", pedido.DescricaoFormaPagamento),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblCidade = new Label()
            {
                Text = string.Format("Cidade: {0}", pedido.Cidade),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblBairro = new Label()
            {
                Text = string.Format("Bairro: {0}", pedido.Bairro),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblLogradouro = new Label()
            {
                Text = string.Format("Logradouro: {0}", pedido.Logradouro),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblNumeroLogradouro = new Label()
            {
                Text = string.Format("Número: {0}", pedido.NumeroLogradouro),
                TextColor = Color.Black,
                FontSize = 14
            };

            Label lblDetalheEndereco = new Label()
            {
                Text = string.Format("Detalhes: {0}", pedido.DetalheEndereco),
                TextColor = Color.Black,
                FontSize = 14
            };

            // Reassigning the field rather than using a local lets AtualizaPedidoPendente update
            // this label while it polls.
            lblDetalhesEstado = new Label()
            {
                Text = string.Format("{0}", pedido.EstadoPedido),
                TextColor = Color.Black,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };

            Label lblDescricaoEstadoPedido = new Label()
            {
                Text = string.Format("Motivo: {0}", pedido.DescricaoEstadoPedido),
                TextColor = Color.Black,
                FontSize = 14
            };

            var stackGrid = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromHex("FFF0F0F0")
            };

            var stackPromocoes = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromHex("FFF0F0F0")
            };

            stackPrincipal.Children.Add(lblPedido);
            stackPrincipal.Children.Add(lblDataAtendida);
            stackPrincipal.Children.Add(lblTempoEspera);
            stackPrincipal.Children.Add(lblValor);
            stackPrincipal.Children.Add(lblFP);
            stackPrincipal.Children.Add(lblDescFP);
            stackPrincipal.Children.Add(lblCidade);
            if (pedido.ReceberEmCasa)
            {
                stackPrincipal.Children.Add(lblBairro);
                stackPrincipal.Children.Add(lblLogradouro);
                stackPrincipal.Children.Add(lblNumeroLogradouro);
                stackPrincipal.Children.Add(lblDetalheEndereco);
            }
            else
            {
                lblCidade.Text = "Retirar no Restaurante";
            }
            stackPrincipal.Children.Add(lblDetalhesEstado);
            // A PENDENTE order gets a spinner and a new poll. Each call for such an order creates
            // a new token, which ends any earlier loop. The rebuild that ends a loop always has a
            // non-PENDENTE state, so it starts no new one.
            if (pedido.EstadoPedido == "REJEITADO")
            {
                stackPrincipal.Children.Add(lblDescricaoEstadoPedido);
                lblDetalhesEstado.TextColor = Color.Red;
            }
            else if (pedido.EstadoPedido == "PENDENTE")
            {
                stackPrincipal.Children.Add(new ActivityIndicator() { IsRunning = true });
                // Runs synchronously up to its first await, setting the token and the label text
                // before this method goes on to build the item lists.
                AtualizaPedidoPendente(pedido);
            }

            stackGrid.Children.Add(new Label()
            {
                Text = "Produto do cardápio",
                TextColor = Color.Black,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            });
            // Each item is named by looking up its product id in the restaurant catalogue. For
            // example, 2 units of an unknown id give the placeholder product and the text "2
            // Unidades -  - -".
            foreach (ItemPedidoEnvio itemPedido in pedido.ListaItensPedido)
            {
                Produto produto = GetProdutoById(itemPedido.IdProduto);
                stackGrid.Children.Add(new Label()
                {
                    Text = string.Format("{0} Unidades - {1} - {2}", itemPedido.QuantidadePedida, 
                        produto.subtipo, produto.nome),
                    TextColor = Color.Black,
                    FontSize = 14
                });
            }
            // Both section headers are added even when an order has no items of that kind.
            stackPromocoes.Children.Add(new Label()
            {
                Text = "Produto de promoção",
                TextColor = Color.Black,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            });
            foreach (ItemPromocaoEnvio itemPromocao in pedido.ListaItensPromocao)
            {
                Produto produto = GetProdutoById(itemPromocao.IdProduto);
                stackPromocoes.Children.Add(new Label()
                {
                    Text = string.Format("{0} Unidades - {1} - {2}", itemPromocao.QuantidadePedida, 
                        produto.subtipo, produto.nome),
                    TextColor = Color.Black,
                    FontSize = 14
                });
            }

            stackPrincipal.Children.Add(stackGrid);
            stackPrincipal.Children.Add(stackPromocoes);

            var Voltar = new Button
            {
                Text = "Voltar",
                TextColor = Color.Black,
                BackgroundColor = Color.FromHex("FFFF7B1E"),
                HeightRequest = 30
            };
            if (Device.OS == TargetPlatform.Android)
            {
                Voltar.FontSize = 12;
            }

            // Going back re-downloads the list instead of reusing listPedidos. That also clears
            // the token and stops any polling started by this screen.
            Voltar.Clicked += (object sender, EventArgs e) =>
            {
                TodosPedidos();
            };

            stackPrincipal.Children.Add(Voltar);

            var scroll = new ScrollView
            {
                Content = stackPrincipal,
                Orientation = ScrollOrientation.Vertical
            };

            return scroll;
        }

        /// <summary>
        /// Polls the order's state until it is no longer PENDENTE or until another caller replaces
        /// the token. Each pass takes the request time plus one second.
        /// </summary>
        protected async void AtualizaPedidoPendente(PedidoEfetuado pedido)
        {
            // Seeded with the order's current state, so an order that is not PENDENTE skips the
            // loop and goes straight to the rebuild.
            AndamentoPedido andamentoPedido = new AndamentoPedido()
            {
                Estado = pedido.EstadoPedido
            };
            // A fresh object identifies this run. The loop compares references, so only this exact
            // instance in the field keeps it going; null or a newer run's token stops it.
            object atual = acompanhamento = new object();
            while (andamentoPedido.Estado == "PENDENTE" && acompanhamento == atual)
            {
                // The timestamp changes on every pass and shows the user that polling is still
                // running.
                lblDetalhesEstado.Text = "PENDENTE " + DateTime.Now.ToString("HH:mm:ss");
                //<summary>
                //RASCUNHO	
                //PENDENTE	O estado que indica que o caixa nao visualizou o pedido
                //VISUALIZADO	Estado que indica que o caixa visualizou, exibe os botoes aceitar e rejeitar
                //ACEITO	Caixa aceitou o pedido
                //REJEITADO	Caixa rejeitou o pedido
                //CANCELADO	Caixa cancelou o pedido depois de ter aceito
                //</summary>

                Controle controle = new Controle();
                var reponseString = await controle.HttpGetString(string.Format("https://pedidos.example/jsonwebservice/verificaandamentopedido.aspx?pedido={0}",
                    pedido.IdPedido));

                // An empty response keeps the previous state. A failed request therefore leaves
                // the state at PENDENTE and the loop tries again after the delay.
                if (!string.IsNullOrWhiteSpace(reponseString))
                    andamentoPedido = Newtonsoft.Json.JsonConvert.DeserializeObject<AndamentoPedido>(reponseString);

                await Task.Delay(1000);
            }

            // When the token was replaced, the page has moved on, and redrawing here would
            // overwrite the newer screen.
            if (acompanhamento != atual)
                return;

            // State, message and service date from the last response are copied onto the order.
            // DetalhesPedido then shows them, for example REJEITADO in red with its Motivo line.
            pedido.EstadoPedido = andamentoPedido.Estado;
            pedido.DescricaoEstadoPedido = andamentoPedido.Mensagem;
            pedido.DataAtendida = andamentoPedido.DataAtendida;
            Content = DetalhesPedido(pedido);
        }

        /// <summary>
        /// Linear search of the restaurant catalogue that returns the first product whose id_prod
        /// matches.
        /// </summary>
        public Produto GetProdutoById(int idProduto)
        {
            // A missing catalogue gives the same placeholder as an unknown id, with name "-" and
            // empty subtype, so callers can format the result without null checks.
            if (Aplicativo.Restaurante.ListaProdutos == null)
            {
                return new Produto()
                {
                    nome = "-",
                    subtipo = ""
                };
            }

            foreach (Produto prod in Aplicativo.Restaurante.ListaProdutos)
            {
                if (prod.id_prod == idProduto)
                {
                    return prod;
                }
            }

            // A new placeholder is returned on each miss, so a caller that changes it does not
            // affect other lookups.
            return new Produto() { nome = "-", subtipo = "" };
        }

        /// <summary>
        /// Builds the centred brand row: an optional logo image followed by two labels side by
        /// side, the first white and the second orange.
        /// </summary>
        public StackLayout GetStackLogo()
        {
            Image img = new Image
            {
                Source = ImageSource.FromFile("logo.png"),
                HeightRequest = 32,
                WidthRequest = 32,
            };

            Label lblRenvoTor = new Label()
            {
                Text = "RenvoTor",
                TextColor = Color.White,
                FontSize = 18,
                YAlign = TextAlignment.Center
            };
            Label lblTordaDex = new Label()
            {
                Text = "TordaDex",
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 18,
                YAlign = TextAlignment.Center
            };

            StackLayout stackHorizontalLogo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0, 0, 10)
            };

            // The image is added only on platforms other than Android; on Android the row holds
            // just the two labels.
            if (Device.OS != TargetPlatform.Android)
            {
                stackHorizontalLogo.Children.Add(img);
            }

            stackHorizontalLogo.Children.Add(lblRenvoTor);
            stackHorizontalLogo.Children.Add(lblTordaDex);

            return stackHorizontalLogo;
        }
    }
}
