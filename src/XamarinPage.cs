/*
 * Builds two Xamarin.Forms pages of an ordering app. The menu page loads products, groups them by
 * title in list order and filters them as the user types. The cart page binds labels and two lists
 * to a CarrinhoViewModel and checks several conditions before pushing the order confirmation page.
 * Both pages read shared static state from Aplicativo, Restaurante and Pedido. The cart removes
 * items straight from Pedido.ListaProdutos and then calls NotifyAll so its bindings refresh. The
 * menu list view exists only after the asynchronous load finishes, so the search handler must cope
 * with it being null.
 */
using System;
using Xamarin.Forms;
using LanbeVik.ViewModel;
using LanbeVik.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin;
using System.Net.Http;
using System.Linq;
using LanbeVik.View;
using System.Threading.Tasks;

namespace LanbeVik
{

    /// <summary>
    /// Holds the display values of an order, all as strings, plus a pending flag.
    /// </summary>
    public class PedidoPendente
    {
        public PedidoPendente() { }

        public string Estado { get; set; }
        public string TempoEspera { get; set; }
        public string ValorTotal { get; set; }
        public string DataPedido { get; set; }
        public string DataAtendido { get; set; }

        public bool Pendente { get; set; }
    }


    /// <summary>
    /// Adds nothing to ContentPage; its OnAppearing only forwards to the base.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }

    /// <summary>
    /// Menu page: a search bar over a grouped product list that is built once the menu has loaded.
    /// </summary>
    class CardapioPage : ContentPage
    {
        /// <summary>
        /// Root layout whose first child is the activity indicator until loading ends;
        /// PopulateCardapioList removes index 0 on that assumption.
        /// </summary>
        StackLayout Stack;
        private ActivityIndicator ringIndicator;
        public ObservableCollection<Grouping<string, Produto>> ProdutosGrouped { get; set; }
        MasterPage MasterPage;

        public CardapioPage(MasterPage master)
        {
            this.MasterPage = master;


            if (Device.OS == TargetPlatform.iOS)
                Icon = "sushi32.png";

            Title = "Cardápio";


            ringIndicator = new ActivityIndicator
            {
                IsRunning = true,
            };

            Stack = new StackLayout() { Orientation = StackOrientation.Vertical };
            // Added before the search bar so it sits at index 0, the position later removed.
            Stack.Children.Add(ringIndicator);

            SearchBar searchBar = new SearchBar
            {

                Placeholder = "Pesquisar",
                BackgroundColor = Color.FromHex("FF00762B"),
                CancelButtonColor = Color.White
            };

            searchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;
            searchBar.TextChanged += SearchBar_TextChanged;

            Stack.Children.Add(searchBar);

            Content = Stack;

            // Async void, so the constructor returns while loading continues and the page first
            // shows only the indicator and search bar.
            PopulateCardapioList();
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Filters, orders by PosicaoLista, then groups by Titulo. LINQ grouping keeps
            // first-seen key order, so with A(pos 1, "Sushi"), B(pos 2, "Temaki") and C(pos 3,
            // "Sushi") the groups are Sushi[A, C] then Temaki[B].
            IEnumerable<Grouping<string, Produto>> itensCardapio = Restaurante.FiltraListCardapio(e.NewTextValue).OrderBy(produto => produto.PosicaoLista)
                                                                                                          .GroupBy(produto => produto.Titulo)
                                                                                                          .Select(produtoGroup => new Grouping<string, Produto>(produtoGroup.Key, produtoGroup));


            ProdutosGrouped = new ObservableCollection<Grouping<string, Produto>>(itensCardapio);

            // listView is null until the menu has loaded; text typed before then only sets
            // ProdutosGrouped, which the load later overwrites.
            if (listView != null)
            {
                // Clears the old source before the new collection is attached.
                listView.ItemsSource = null;
                listView.ItemsSource = ProdutosGrouped;
            }


            // Only searches of three or more characters are tracked. Quantidade counts groups, not
            // individual products.
            if (e.NewTextValue.Length >= 3)
            {
                string trilha = "Pesquisou no cardápio";
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("Busca", e.NewTextValue);
                param.Add("Quantidade", ProdutosGrouped.Count.ToString());
                Insights.Track(trilha, param);
            }


        }

        /// <summary>
        /// Filtering already runs on every text change, so the search button has nothing to add.
        /// </summary>
        void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Records a page view each time the page appears, not only on first load.
            GASConnect.Track_App_Page("Cardapio Page");

        }

        private ListView listView { get; set; }


        /// <summary>
        /// Fetches menu info, shows at most one status alert, identifies the user to Insights,
        /// retries on failure, then builds and attaches the grouped list.
        /// </summary>
        async void PopulateCardapioList()
        {
            Info Info = await Restaurante.GetCardapio();

            // The closed-restaurant alert is not awaited, so loading continues behind it. The
            // discount alert below is awaited, so the list waits until it is dismissed.
            if (!Aplicativo.Restaurante.EstaAberto && Aplicativo.ClienteFb.EstaLogado) { 
                DisplayAlert("Desculpe, estamos fechados", string.Format("{0}. Você pode ver nosso cardápio e promoções, mas não poderá fazer pedidos.", Aplicativo.Restaurante.DescricaoFuncionamento), "Ok. Entendi.");
            }
            else if (Restaurante.PromocaoDia.DescontoCliente.Valor > 0)
            {
                await DisplayAlert("Parabéns!", string.Format("Você ganhou R${0} em descontos hoje, faça seu pedido e aproveite!", Restaurante.PromocaoDia.DescontoCliente.Valor), "Aceitar");
            }

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("Email", Aplicativo.ClienteFb.Email);
            dictionary.Add("Name", string.Format("{0} {1}", Aplicativo.ClienteFb.Nome, Aplicativo.ClienteFb.Sobrenome));

            // Identity string has the form "IdCliente - Nome - Email", with name and email also
            // sent as traits.
            Insights.Identify(string.Format("{0} - {1} - {2}", Aplicativo.ClienteFb.IdCliente, Aplicativo.ClienteFb.Nome, Aplicativo.ClienteFb.Email), dictionary);

            // Status -1 means the fetch failed. The method waits 3000 ms, starts itself again
            // without awaiting, and returns so this call builds no list. There is no retry limit,
            // and each attempt repeats the alerts and Identify.
            if (Info.Status == -1)
            {
                await DisplayAlert("Erro ao obter cardápio", "Verifique sua conexão e tente novamente. Em 3 segundos tentaremos novamente.", "Ok");
                await Task.Delay(3000);
                PopulateCardapioList();
                return;
            }

            // Created only after a successful status, which is why the search handler checks it
            // for null.
            listView = new ListView();

            List<Produto> produtos = await Restaurante.GetListCardapioAsync();
            IEnumerable<Grouping<string, Produto>> itensCardapio = produtos.OrderBy(produto => produto.PosicaoLista).GroupBy(produto => produto.Titulo).Select(produtoGroup => new Grouping<string, Produto>(produtoGroup.Key, produtoGroup));


            ProdutosGrouped = new ObservableCollection<Grouping<string, Produto>>(itensCardapio);


            listView.ItemsSource = ProdutosGrouped;

            listView.IsGroupingEnabled = true;
            listView.GroupDisplayBinding = new Binding
            {
                Path = "Key"
            };
            ringIndicator.IsRunning = false;
            // Drops the indicator at index 0; the search bar moves to index 0 and the list is
            // appended after it.
            Stack.Children.RemoveAt(0);
            listView.GroupHeaderTemplate = new DataTemplate(typeof(HeaderDataTemplate));
            listView.HasUnevenRows = true;
            listView.ItemTemplate = new DataTemplate(typeof(ProdutoCardapioCell));
            listView.ItemSelected += ListView_ItemSelected;

            Stack.Children.Add(listView);
        }

        /// <summary>
        /// Opens the detail page for the tapped product.
        /// </summary>
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, which
            // is ignored here.
            if (e.SelectedItem == null)
                return;

            Produto itemSelecionado = ((Produto)e.SelectedItem);


            var page = new ProdutoDetailPage(itemSelecionado);
            // Cleared before navigating so the same product can be tapped again after returning.
            listView.SelectedItem = null;
            await Navigation.PushAsync(page);
        }
    }


    /// <summary>
    /// Cart page: totals, ordinary items and promotion items bound to a CarrinhoViewModel, plus a
    /// toolbar action that finalizes the order.
    /// </summary>
    class CarrinhoPage : ContentPage
    {
        /// <summary>
        /// Serves as BindingContext; NotifyAll on it is how labels and lists pick up changes to the
        /// order.
        /// </summary>
        LanbeVik.ViewModel.CarrinhoViewModel CarrinhoViewModel = new LanbeVik.ViewModel.CarrinhoViewModel();
        MasterPage MasterPage;

        /// <summary>
        /// Static members are shared by every instance; constructing another CarrinhoPage replaces
        /// them.
        /// </summary>
        public static Xamarin.Forms.ListView listView { get; set; }
        static Label lblValorTotal { get; set; }
        static Label lblTotal { get; set; }
        static Label lblDesconto { get; set; }

        static Label lblValorPromocao { get; set; }
        static ListView ListViewItensPromo { get; set; }

        StackLayout stack { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            GASConnect.Track_App_Page("Carrinho Page");
            // Re-reads all bound values so changes made on other pages show up here.
            CarrinhoViewModel.NotifyAll();
        }

        /// <summary>
        /// Created once for the type and reused by every instance, unlike the labels created in the
        /// constructor.
        /// </summary>
        static Label lblItensPromocao = new Label() { TextColor = Color.FromHex("FFFF7B1E"), FontSize = 13 };
        static Label lblItensCardapio = new Label() { FontSize = 13 };

        public CarrinhoPage(MasterPage master)
        {
            this.MasterPage = master;

            BindingContext = CarrinhoViewModel;


            ToolbarItem Finalizar = new ToolbarItem
            {
                Text = "Finalizar",
                Order = ToolbarItemOrder.Primary
            };

            Finalizar.Clicked += BtnFinalizarPedido_Clicked;
            ToolbarItems.Add(Finalizar);
            if (Device.OS == TargetPlatform.iOS)
                Icon = "cart32.png";

            Title = "Meu Pedido";
            ListViewItensPromo = new ListView();
            // The binding on the next line replaces this source with the view model's
            // ListItensPromocao, since BindingContext is already set.
            ListViewItensPromo.ItemsSource = Restaurante.PromocaoDia.ListaItensEscolhidosPromocao;

            ListViewItensPromo.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "ListItensPromocao");

            ListViewItensPromo.ItemTemplate = new DataTemplate(typeof(PromocaoCarrinhoCell));
            ListViewItensPromo.HasUnevenRows = true;
            ListViewItensPromo.VerticalOptions = LayoutOptions.Start;


            // Promotion items are not edited from the cart; the user is told where to edit them,
            // then the selection is cleared.
            ListViewItensPromo.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                // don't do anything if we just de-selected the row
                if (e.SelectedItem == null)
                    return;

                await DisplayAlert("Aviso", "Acesse a aba de promoção para editar este item", "Entendi");
                ListViewItensPromo.SelectedItem = null;

            };


            listView = new Xamarin.Forms.ListView();
            listView.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "ListItensCardapio");

            listView.ItemTemplate = new DataTemplate(typeof(CarrinhoCell));
            listView.HasUnevenRows = true;
            listView.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                // don't do anything if we just de-selected the row
                if (e.SelectedItem == null)
                    return;
                // Asks for confirmation before removing; the selection is cleared whatever the
                // answer.
                ItemPedido item = ((ItemPedido)e.SelectedItem);

                bool sel = await DisplayAlert(string.Format("Deseja remover o item {0} do pedido?", item.NomeQuantidade), "", "Sim", "Não");
                if (sel)
                {
                    // Removes from the shared order list, then NotifyAll so the totals and list
                    // are re-read.
                    Pedido.ListaProdutos.Remove(item);
                    CarrinhoViewModel.NotifyAll();
                }
                listView.SelectedItem = null;


            };

            // Child order sets screen order: totals, then ordinary items, then promotion items.
            stack = new StackLayout() { Orientation = StackOrientation.Vertical };
            stack.Padding = new Thickness(10, 5);

            lblValorTotal = new Label() { TextColor = Color.Gray, FontSize = 15 };
            lblDesconto = new Label() { TextColor = Color.Gray, FontSize = 15 };
            lblTotal = new Label() { TextColor = Color.Gray, FontSize = 15 };
            lblValorPromocao = new Label() { TextColor = Color.FromHex("FFFF7B1E"), FontSize = 15 };

            stack.Children.Add(lblValorTotal);
            stack.Children.Add(lblValorPromocao);
            stack.Children.Add(lblDesconto);
            stack.Children.Add(lblTotal);
            stack.Children.Add(lblItensCardapio);
            stack.Children.Add(listView);
            stack.Children.Add(lblItensPromocao);
            stack.Children.Add(ListViewItensPromo);

            Content = stack;

            // Label texts come from view model properties of these names.
            lblValorPromocao.SetBinding(Label.TextProperty, "ValorPromocao");
            lblDesconto.SetBinding(Label.TextProperty, "Desconto");
            lblTotal.SetBinding(Label.TextProperty, "Total");
            lblValorTotal.SetBinding(Label.TextProperty, "ValorPedido");
            lblItensCardapio.SetBinding(Label.TextProperty, "StrItensCardapio");
            lblItensPromocao.SetBinding(Label.TextProperty, "StrItensPromocao");
        }

        /// <summary>
        /// Checks run in order: login, an already placed order, restaurant open, minimum value.
        /// Only when all pass is the confirmation page pushed.
        /// </summary>
        async void BtnFinalizarPedido_Clicked(object sender, EventArgs e)
        {

            if (!Aplicativo.ClienteFb.EstaLogado)
            {
                await NavegacaoPage.NavegacaoAtual.MoverParaLoginPage();
                return;
            }

            // While a previous order is still awaited, no new one can be finalized.
            if (Aplicativo.PedidoFeito)
            {
                await DisplayAlert("Aguarde seu pedido", "Você não pode finalizar um novo pedido pois ainda esta aguardando.", "Entendi.");
                return;
            }

            if (Aplicativo.Restaurante.EstaAberto)
            {
                // The minimum-order check adds ValorDesconto back onto the total without delivery,
                // so a discount never pushes an order under the minimum. The re-check after a
                // server refresh below does the same.
                if (Pedido.ValorTotalSemEntrega + Pedido.ValorDesconto >= Aplicativo.Restaurante.PedidoValorMinimo)
                    await Navigation.PushAsync(new ConfirmacaoPedidoPage());
                else
                    await DisplayAlert("Valor mínimo do pedido", string.Format("Seu pedido precisa ser de no mínimo R${0}.", Aplicativo.Restaurante.PedidoValorMinimo), "Entendi.");
            }
            else
            {
                // Awaited, so the status request starts only after the user dismisses the alert.
                await this.DisplayAlert("Verificando estado do restaurante.", string.Format("{0}. Clique em aguardar para atualizar.", Aplicativo.Restaurante.DescricaoFuncionamento), "Aguardar.");

                string result = await new Controle().HttpGetString(string.Format("https://pedidos.example/jsonwebservice/getrestaurantefuncionamento.aspx?restaurante=1&appversion={0}&cliente={1}", Aplicativo.AppVersion, Aplicativo.ClienteFb.IdCliente));
                // An empty or whitespace reply leaves the stored open state unchanged and stops
                // here.
                if (string.IsNullOrWhiteSpace(result))
                {
                    await this.DisplayAlert("Erro", "Verifique sua conexão e tente novamente.", "Entendi.");
                    return;
                }
                RestauranteFuncionamento funcionamento = JsonConvert.DeserializeObject<RestauranteFuncionamento>(result);
                // Stores the fresh state so a later tap can take the quick path above.
                Aplicativo.Restaurante.EstaAberto = funcionamento.EstaAberto;

                // Checked first, so a required update blocks ordering even when the restaurant is
                // open.
                if (funcionamento.AtualizacaoNecessaria)
                {
                    await this.DisplayAlert("Atualização necessária.", funcionamento.DescricaoFuncionamento, "Entendi.");
                }
                else if (!funcionamento.EstaAberto)
                {
                    await this.DisplayAlert("Desculpe, estamos fechados", funcionamento.DescricaoFuncionamento, "Entendi.");
                }
                else if (funcionamento.EstaAberto)
                {
                    // Example: total without delivery 25, discount 5, minimum 30 gives 30 ≥ 30, so
                    // the confirmation page opens.
                    if (Pedido.ValorTotalSemEntrega + Pedido.ValorDesconto >= Aplicativo.Restaurante.PedidoValorMinimo)
                        await Navigation.PushAsync(new ConfirmacaoPedidoPage());
                    else
                        await DisplayAlert("Valor mínimo do pedido", string.Format("Seu pedido precisa ser de no mínimo R${0}.", Aplicativo.Restaurante.PedidoValorMinimo), "Entendi.");
                }
            }


        }


    }

}
