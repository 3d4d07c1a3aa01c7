/*
 * Builds the app's master-detail shell, which shows a loading page until the daily promotion and
 * the restaurant data have been downloaded. AguardaBaixar runs without being awaited from the
 * constructor and polls two HTTP endpoints until each returns a non-blank response or its data is
 * already present. It then replaces the loading page with HomePage. The side menu starts as
 * RequerLoginMaster and is rebuilt with the user's name and picture in OnAppearing, or from the
 * iOS toolbar button, but only while the user is logged in. Every rebuilt menu reuses the single
 * listView, whose selection handler acts on its three entries. ProdutoCardapioCell is a list cell
 * that binds a product's name, subtitle, price and image.
 */
using System;
using Xamarin.Forms;
using LanbeVik.Control;
using LanbeVik.View;
using TwinTechs.Controls;
using Newtonsoft.Json;

namespace LanbeVik
{        
    /// <summary>
    /// Master page do menu do app
    /// </summary>
    public class MasterPage : MasterDetailPage
    {
        /// <summary>
        /// This initial ListView is replaced in the constructor, and that same instance is placed
        /// inside every menu page built afterwards, so its one ItemSelected subscription keeps
        /// working after Master is replaced.
        /// </summary>
        private ListView listView = new ListView();

        public ControleConfiguracaoAutenticacaoApp ControleAutenticacao;

        /// <summary>
        /// Every constructor call overwrites this, so Instance returns the most recently built
        /// page, not necessarily the first.
        /// </summary>
        public static MasterPage _instance;

        [Obsolete("Não deve ser mais usado, pois da erro quando já existe a página na lista")]
        public static MasterPage Instance
        {
            get
            {                                                
                // Each read of Instance clears this flag, even when a page already exists and
                // nothing new is built.
                Aplicativo.ExibeInicioPedidosRealizados = false;
                if(_instance == null)
                {
                    // Built with a null authentication control; the constructor itself stores the
                    // new page in _instance.
                    _instance = new MasterPage(null);                        
                }
                                
                return _instance;
            }
        }

        /// <summary>
        /// Construtor do menu
        /// </summary>
        public MasterPage(ControleConfiguracaoAutenticacaoApp controleApp)
        {
            // Assigned before anything else, so _instance already points to this page while the
            // rest of the constructor runs.
            MasterPage._instance = this;

            this.ControleAutenticacao = controleApp;

            this.Title = "RenvoTor";

            //Vamos deixar uma tela de carregando até carregar tudo
            //Definimos a página vazia como página atual de detail e master
            this.Detail = new ContentPage() {
                Content = this.ContentBoasVindas(),
                BackgroundColor = Color.FromHex("FF00762B"),
            };

            //Menu master não requer login
            this.Master = new RequerLoginMaster();

            //Inicializamos o botão apenas no iOS
            ToolbarItem item = new ToolbarItem
            {
                Icon = new FileImageSource { File = "menu.png" },
                Order = ToolbarItemOrder.Primary                
            };
            
            //Verificamos se é iOS
            if(Device.OS == TargetPlatform.iOS)
            {                
                // The button is shown only on iOS; on other platforms its click handler is still
                // attached but can never fire, so the logged-in menu comes only from OnAppearing.
                this.ToolbarItems.Add(item);
            }                                
                                           
            this.Title = "RenvoTor";

            //Inicializamos a lista lateral do item do menu
            //Essas são as opções disponíveis na tela de carregando
            this.listView = new ListView
            {
                ItemsSource = new string[] { "Pedidos realizados", "Sobre o app", "Sair" },
                
            };
            
            this.listView.ItemSelected += ListView_ItemSelected;

            //Lógica do item dashboard
            item.Clicked += async (sender, e) =>
            {
                // When logged out, the user is asked to log in and the handler returns without
                // opening the menu; "Entrar agora" returns true and moves to the login page.
                if (!Aplicativo.ClienteFb.EstaLogado)
                {
                    var result = await this.DisplayAlert("Faça o login.", "Você precisa fazer o login para ter total acesso ao app.", "Entrar agora",
                        "Mais tarde");

                    if (result)
                    {
                        await NavegacaoPage.NavegacaoAtual.MoverParaLoginPage();                        
                    }

                    return;
                }

                // OnPlatform takes the iOS, Android and Windows Phone values in that order, so the
                // picture is 64 units on iOS and Android and 80 on Windows Phone.
                int tamanho = Device.OnPlatform(64, 64, 80);

                var profilePicture = new ImageCircle
                {
                    Source = Aplicativo.ClienteFb.ProfilePicture,
                    WidthRequest = tamanho,
                    HeightRequest = tamanho,                    
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.Center,                    
                };   
           
                var welcomeLabel = new Label()
                {
                    Text = String.Format("Bem vindo, {0}!", Aplicativo.ClienteFb.Nome),
                    FontSize = 20.0,
                    TextColor = Color.Black,
                    XAlign = TextAlignment.Center
                };
                
                var storeInfo = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Padding = 10.0,
                    Children = { welcomeLabel, profilePicture }
                };

                var pageRaiz = new ContentPage
                {
                    BackgroundColor = Color.White,
                    Title = "Menu",
                    HeightRequest = 100.0,
                    Content = new StackLayout { 
                        Children = { storeInfo,  listView },
                        BackgroundColor = Color.White
                    },
                };
           
                // A new menu page is built on every tap; flipping IsPresented opens the menu when
                // it is closed and closes it when it is open.
                this.Master = pageRaiz;                                
                this.IsPresented = !this.IsPresented;
            };
                     
            // AguardaBaixar is async void and is not awaited, so the constructor returns at once
            // and the loading page stays until both downloads finish.
            AguardaBaixar();            
        }

        protected override void OnAppearing()
        {            
            base.OnAppearing();            

            // When logged out, Master is left as it is, which at first is RequerLoginMaster.
            if (!Aplicativo.ClienteFb.EstaLogado)
            {
                return;
            }

            var welcomeLabel = new Label()
            {
                Text = String.Format("Bem vindo, {0}!", Aplicativo.ClienteFb.Nome),
                FontSize = 20.0,
                TextColor = Color.Black,
                XAlign = TextAlignment.Center
            };

            int tamanho = Device.OnPlatform(64, 64, 80);

            var profilePicture = new ImageCircle
            {
                Source = Aplicativo.ClienteFb.ProfilePicture,
                WidthRequest = tamanho,
                HeightRequest = tamanho,                
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,                
            };   

            var storeInfo = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = 10.0,
                Children = { welcomeLabel, profilePicture }
            };

            var pageRaiz = new ContentPage
            {
                BackgroundColor = Color.White,
                Title = "Menu",
                HeightRequest = 100.0,
                Content = new StackLayout { 
                    Children = { storeInfo,  listView },
                    BackgroundColor = Color.White
                },                
            };

            // Builds the same layout as the toolbar handler, but does not open or close the menu.
            this.Master = pageRaiz;
        }

        /// <summary>
        /// Função que lida com a seleção do item da lista do menu lateral
        /// </summary>        
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {   
            // Clearing SelectedItem at the end of this handler raises ItemSelected again with
            // null; this check ends that second call.
            if(e.SelectedItem == null)
            {
                return;
            }

            // Entries are matched by their display text, so renaming an entry in ItemsSource means
            // changing these literals too; "Pedidos realizados", like any other text, falls
            // through to the final branch.
            if(e.SelectedItem.ToString() == "Sair")
            {
                var result = await this.DisplayAlert("Deseja mesmo sair?", "Volte sempre! :)", "Sair",
                        "Cancelar");

                if(result)
                {
                    // Logout runs only when the user confirms; cancelling leaves the session alone
                    // but still closes the menu below.
                    ControleAutenticacao.Logout();
                    await DisplayAlert("As mudanças só teram efeito quando o aplicativo for reinicializado", "", "Ok");
                }
            }
            else if (e.SelectedItem.ToString() == "Sobre o app")                       
            {
                await this.Navigation.PushAsync(new AboutPage());                
            }
            else
            {
                await this.Navigation.PushAsync(new AguardaPedidoPage());                                
            }            

            // Resetting the selection lets the same entry be chosen again; every branch, including
            // a cancelled logout, then closes the menu.
            this.listView.SelectedItem = null;
            this.IsPresented = false; //Fechamos o menu
        }
        
        /// <summary>
        /// Função principal, que baixa e configura a promoção do dia e as informações do restaurante
        /// </summary>
        protected async void AguardaBaixar()
        {                            
            // The loop runs only while the response is blank and the promotion list is still null.
            // It makes no request when the list is already loaded, and it stops after the first
            // non-blank response even if that leaves the list null.
            var promocao = "";

            while (String.IsNullOrWhiteSpace(promocao) && Restaurante.PromocaoDia.ListaItemPromocao == null)
            {                            
                // Each pass awaits a new request carrying the client id and the mobile OS; there
                // is no pause between repeated attempts.
                promocao = await new Controle().HttpGetString("http://api.restaurante.example/getpromocaodia.aspx?id_restaurante=1&cliente=" + 
                    Aplicativo.ClienteFb.IdCliente + "&dispositivo=" + Aplicativo.MobileOS);

                if(!String.IsNullOrWhiteSpace(promocao))
                {
                	// The promotion is replaced only when the response is not blank; a blank
                	// response is asked for again like a null one.
                	Restaurante.PromocaoDia = JsonConvert.DeserializeObject<Promocao>(promocao);                
                }
            }

            var jsonRestauranteInfo = "";

            // Uses the same rule as the promotion loop: the loop ends on the first non-blank
            // response or skips the request when ListaProdutos is already set.
            while(String.IsNullOrWhiteSpace(jsonRestauranteInfo) && Aplicativo.Restaurante.ListaProdutos == null)
            {
                jsonRestauranteInfo = await new Controle().HttpGetString("http://api.restaurante.example/jsonwebservice/getrestauranteinfo.aspx?id_restaurante=1&mobileos=" + Aplicativo.MobileOS +
                    "&appversion=" + Aplicativo.AppVersion + "&cliente=" + Aplicativo.ClienteFb.IdCliente);

                if (!String.IsNullOrWhiteSpace(jsonRestauranteInfo))
                {
                    // The response is read as a whole Aplicativo, and only its restaurante and
                    // listPrecoBairro members are assigned to the static fields.
                    var infoApp = JsonConvert.DeserializeObject<Aplicativo>(jsonRestauranteInfo);                    
                    Aplicativo.Restaurante = infoApp.restaurante;
                    Aplicativo.ListPrecoBairro = infoApp.listPrecoBairro;

                    // Marks the menu as loaded after a non-blank response, whatever the
                    // deserialized content held.
                    Restaurante.InfoGetCardapio.Message = "ok";
                    Restaurante.InfoGetCardapio.Status = 1;
                }
            }
            
            // The loading page is replaced only after both loops have ended, and HomePage receives
            // this page.
            this.Detail = new HomePage(this);                           
        }        

        /// <summary>
        /// Builds the loading screen: a logo, a welcome text, a spinner and a note that the menu
        /// and promotions are being fetched.
        /// </summary>
        public Grid ContentBoasVindas()
        {
            var gridLayout = new Grid();
            // The first row is star-sized and stays empty, taking up the leftover height, so the
            // auto-sized second row pushes the content to the bottom.
            gridLayout.RowDefinitions.Add( new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } );
            gridLayout.RowDefinitions.Add( new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } );

            var welcomeLabel = new Label()
            {
                Text = String.Format("Bem vindo!", ""),
                FontSize = 20.0,
                TextColor = Color.White,
                XAlign = TextAlignment.Center
            };

            var profilePicture = new Image()
            {
                Source = "logo.png",
                HeightRequest = 64.0,
                WidthRequest = 64.0,                               
            };

            var storeInfo = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = 10.0,
                Children = { welcomeLabel, profilePicture }
            };

            var loadingText = new Label
            {
                Text = "Obtendo cardápio e promoções. Aguarde...",
                TextColor = Color.White,
                XAlign = TextAlignment.Center,
                FontAttributes = FontAttributes.Italic,
                FontSize = 12.0
            };

            var loadingIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.FromHex("FFFF7B1E"),
            };

            var loadingLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = 10.0,
                Children = { loadingIndicator, loadingText },                
            };

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { storeInfo, loadingLayout }
            };

            // The arguments are column 0 and row 1, which is the auto-sized bottom row.
            gridLayout.Children.Add(contentLayout, 0, 1);
            return gridLayout;
        }
    }
        
    /// <summary>
    /// Cell do itens de produtos, em especial itens do cardápio
    /// </summary>
    class ProdutoCardapioCell : ViewCell
    {
        /// <summary>
        /// All three platform values are 48, so the product image is a 48-by-48 square everywhere.
        /// </summary>
        private static int photoSize = Device.OnPlatform(48, 48, 48);

        private Label lblNome;
        private Label lblDescricao;
        private Label lblValor;
        private Grid grid;

        StackLayout stack;
        StackLayout stackImage;
        private FastImage imgProd;

        /// <summary>
        /// Builds the cell once; the labels and the image get their values only through bindings to
        /// the row's item.
        /// </summary>
        public ProdutoCardapioCell()
        {
            this.lblNome = new Label()
            {
                TextColor = Color.Black,
                FontSize = 15.0,                
                YAlign = TextAlignment.Center,                              
            };

            this.lblDescricao = new Label()
            {
                TextColor = Color.Black,
                FontSize = 12.0,
            };

            this.lblValor = new Label()
            {
                TextColor = Color.Black,
                FontSize = 15.0,                                              
                XAlign = TextAlignment.End,               
            };

            // The name fills the star column, and the price sits in a fixed 30-unit column at the
            // right edge.
            this.grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) },                    
                },
                BackgroundColor = Color.FromHex("FFF0F0F0")
            };

            this.stack = new StackLayout {
                Orientation = StackOrientation.Horizontal,                
                BackgroundColor = Color.FromHex("FFF0F0F0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 5.0,                
            };

            this.stackImage = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5.0, 0, 5.0, 0),
                BackgroundColor = Color.FromHex("FFF0F0F0")
            };

            this.imgProd = new FastImage {                
                WidthRequest = photoSize,
                HeightRequest = photoSize,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
            };

            // On Windows Phone, a long description is cut off with an ellipsis at the end.
            if (Device.OS == TargetPlatform.WinPhone)
            {                
                this.lblDescricao.LineBreakMode = LineBreakMode.TailTruncation;
            }

            // The bindings resolve against the cell's BindingContext, the list item, so that item
            // needs members named nome, subtitulo, ValorString and UrlImagem.
            this.lblNome.SetBinding(Label.TextProperty, "nome");
            this.lblDescricao.SetBinding(Label.TextProperty, "subtitulo");
            this.lblValor.SetBinding(Label.TextProperty, "ValorString");                       

            // Windows Phone binds the standard Image.Source; other platforms set the URL through
            // the ImageUrl property of FastImage.
            if (Device.OS == TargetPlatform.WinPhone)
            {
                this.imgProd.SetBinding(Image.SourceProperty, "UrlImagem");                 
            }
            else
            {                
                this.imgProd.SetBinding(FastImage.ImageUrlProperty, "UrlImagem");
            }                                      
            
            grid.Children.Add(this.lblNome, 0, 0);            
            grid.Children.Add(this.lblValor, 1, 0);            

            // The horizontal stack puts the name and price grid beside the description.
            this.stack.Children.Add(this.grid);            
            this.stack.Children.Add(this.lblDescricao);

            this.stackImage.Children.Add(this.imgProd);
            // The vertical outer stack places the image above that row, and it becomes the cell's
            // whole view.
            this.stackImage.Children.Add(this.stack);

            this.View = this.stackImage;
        }
    }
}
