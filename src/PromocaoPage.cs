/*
 * Builds the page where the customer assembles the day's promotion from Restaurante.PromocaoDia.
 * It has a header, a quantity summary, a stepper for the VARIADA type only, a filter box and one
 * row per ItemPromocao. The page, its toolbar button and the summary labels bind to one
 * PromocaoViewModel. Each row binds to its own item, which also gets a reference to that same view
 * model. Alerts raised by the view model or by any item are shown through DisplayAlert. Filtering
 * throws the rows away and rebuilds them, but typed quantities survive because they are stored on
 * the items, not on the rows.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using LanbeVik.ViewModel;

namespace LanbeVik
{
    class PromocaoPage : ContentPage
    {
        private ToolbarItem enviarPromocao;
        MasterPage MasterPage;
        /// <summary>
        /// Runs on every appearance, not only the first, so each return to the page is tracked
        /// again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GASConnect.Track_App_Page("Promoção Page");
        }
        /// <summary>
        /// Field initializers run before the constructor body, so these controls and the view model
        /// already exist when the constructor binds and arranges them.
        /// </summary>
        private Label LblQuantidade = new Label { TextColor = Color.White, FontSize = 15, XAlign = TextAlignment.Center };
        private Label LblQuantidadeMin = new Label { TextColor = Color.White, FontSize = 15, XAlign = TextAlignment.Center };
        private Label LblValorTotal = new Label { TextColor = Color.FromHex("FFFF7B1E"), FontSize = 15, XAlign = TextAlignment.Center };
        private Switch queroPromo = new Switch { IsToggled = false };
        private Label lblEscolheu = new Label { FontSize = 14, TextColor = Color.White, YAlign = TextAlignment.Center, XAlign = TextAlignment.Center };
        private Image ImgPromocao = new Image { Aspect = Aspect.AspectFit };
        private PromocaoViewModel PromocaoViewModel = new PromocaoViewModel();

        private StackLayout stack = new StackLayout();
        private StackLayout allItems = new StackLayout { Orientation = StackOrientation.Vertical };
        public PromocaoPage(MasterPage master)
        {
            MasterPage = master;
            // Set before the bindings below; each control placed under the page's content inherits
            // this context, so its paths name view model properties.
            BindingContext = PromocaoViewModel;
            PromocaoViewModel.DisplayAlerta += async (sender, e) =>
            {
                var x = e as AlertaEventArgs;
                await DisplayAlert(x.Titulo, x.Mensagem, x.Cancelar);
            };

            enviarPromocao = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary

            };
            // The button's command and its caption both come from the view model; the caption path
            // reads Texto on the ConfirmarPromocao object itself.
            enviarPromocao.SetBinding(MenuItem.CommandProperty, "ConfirmarPromocao");
            enviarPromocao.SetBinding(MenuItem.TextProperty, "ConfirmarPromocao.Texto");

            ImgPromocao.SetBinding(Image.SourceProperty, "ImagemPromocao");
            LblQuantidadeMin.SetBinding(Label.TextProperty, "IncluiPromocao");
            LblValorTotal.SetBinding(Label.TextProperty, "ValorTotal");
            ToolbarItems.Add(enviarPromocao);
            if(Device.OS == TargetPlatform.iOS)
            {
                this.Icon = "price32.png";
            }
            BackgroundColor = Color.FromHex("FF00762B");
            Title = "Promoção";
            var lblTitulo = new Label { FontSize = 18, TextColor = Color.FromHex("FFFF7B1E"), XAlign = TextAlignment.Center };
            lblTitulo.SetBinding(Label.TextProperty, "TituloPromocao");
            var lblSubTitulo = new Label { FontSize = 15, TextColor = Color.White, XAlign = TextAlignment.Center };
            lblSubTitulo.SetBinding(Label.TextProperty, "SubtituloPromocao");


            LblQuantidade.SetBinding(Label.TextProperty, "PecasEscolhidas");
            lblEscolheu.SetBinding(Label.TextProperty, "Explicacao");

            stack.Children.Add(ImgPromocao);
            stack.Children.Add(lblTitulo);
            stack.Children.Add(lblSubTitulo);


            ScrollView scroll = new ScrollView();
            scroll.Orientation = ScrollOrientation.Vertical;

            StackLayout stackPromo = new StackLayout
            {
                Padding = 10,
            };
            stackPromo.Children.Add(LblQuantidadeMin);
            stackPromo.Children.Add(LblQuantidade);
            stackPromo.Children.Add(LblValorTotal);
            // Minimum 1 keeps the number of included items above zero: pressing minus at 1 leaves
            // the value at 1.
            Stepper stepper = new Stepper
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Minimum = 1
            };


            // Bound even when the stepper is never shown. Stepper.Value binds two-way by default,
            // so each press writes QuantidadePromocaoVariada back.
            stepper.SetBinding(Stepper.ValueProperty, "QuantidadePromocaoVariada");


            stackPromo.Children.Add(lblEscolheu);
            // Only the VARIADA type lets the customer change how many items are included, so only
            // then are the hint and stepper inserted, above the summary block.
            if (Restaurante.PromocaoDia.Tipo == "VARIADA")
            {
                var lblVariada = new Label { Text = "Altere a quantidade de itens incluídos no controle abaixo.", FontSize = 13, TextColor = Color.White, XAlign = TextAlignment.Center };
                stack.Children.Add(lblVariada);
                stack.Children.Add(stepper);
            }

            stack.Children.Add(stackPromo);

            var lblEscolha = new Label { Text = "Monte sua promoção abaixo. À direita do item escolha a quantidade. Quando terminar clique em 'Confirmar promoção' no canto superior direito.", FontSize = 13, TextColor = Color.White, XAlign = TextAlignment.Center };
            stack.Children.Add(lblEscolha);

            var filtrar = new SearchBar()
            {
                Placeholder = "Filtrar",
                BackgroundColor = Color.FromHex("FF00762B"),
                CancelButtonColor = Color.White
            };
            filtrar.TextChanged += SearchBar_TextChanged;
            stack.Children.Add(filtrar);
            stack.Children.Add(allItems);

            scroll.Content = stack;
            this.Content = scroll;
            // Runs last, so the rows land in allItems, which is already the final child of the
            // scrolled stack.
            GetItensPromocaoDia();
            
        }

        /// <summary>
        /// Rebuilds the item list on every keystroke; each item keeps one DisplayAlerta handler of
        /// this page.
        /// </summary>
        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            allItems.Children.Clear();
            // Whitespace-only input counts as no filter and lists every item.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {

                foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
                {
                    allItems.Children.Add(GetItemPromocao(item));
                }
            }
            else
            {
                foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
                {
                    // Both sides are upper-cased, so matching ignores case: the filter "sal"
                    // matches "Salada" because "SALADA" contains "SAL".
                    if (item.nome.ToUpper().Contains(e.NewTextValue.ToUpper()))
                    {
                        allItems.Children.Add(GetItemPromocao(item));
                    }
                }
            }
        }

        public Grid GetItemPromocao(ItemPromocao item)
        {
            // Every row gets the page's single view model instance.
            item.PromocaoViewModel = PromocaoViewModel;
            var grid = new Grid();
            // The image column sizes to its content, the text column takes the remaining width,
            // and the quantity box gets a fixed 50-unit column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            grid.BackgroundColor = Color.FromHex("FFF0F0F0");
            grid.Padding = new Thickness(10, 5);

            // Row bindings such as Unidades and QuantidadePedida resolve against the item, not
            // against the page's view model.
            grid.BindingContext = item;
            // A rebuilt row hooks the same handler again, so it is removed first.
            item.DisplayAlerta -= Item_DisplayAlerta;
            item.DisplayAlerta += Item_DisplayAlerta;
            var stackitem = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center };
            var lblItem = new Label { Text = string.Format("{0} - {1}", item.subtipo, item.nome), TextColor = Color.Black, FontSize = 15, YAlign = TextAlignment.Center };

            var lblDescricao = new Label { Text = item.descricao, TextColor = Color.Black, FontSize = 13, YAlign = TextAlignment.Center };
            var lblUnidade = new Label { TextColor = Color.Black, FontSize = 11, YAlign = TextAlignment.Center };
            lblUnidade.SetBinding(Label.TextProperty, "Unidades");
            stackitem.Children.Add(lblItem);
            // The description is left out when empty, so rows without one show no blank line.
            if (!string.IsNullOrEmpty(lblDescricao.Text))
            { 
            stackitem.Children.Add(lblDescricao);
            }
            stackitem.Children.Add(lblUnidade);
            var stackSaladas = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center };

            var txtQuantidade = new EntrySelectAll { Keyboard = Keyboard.Numeric, TextColor = Color.Black, BackgroundColor = Color.White };
            txtQuantidade.SetBinding(Entry.TextProperty, "QuantidadePedida");
            // A blank box is stored as quantity 0 explicitly. The item is told of the change on
            // every edit, blank or not.
            txtQuantidade.TextChanged += (sender, e) =>
            {
                if (String.IsNullOrWhiteSpace(txtQuantidade.Text))
                {
                    item.QuantidadePedida = 0;
                }
                item.QuantidadeEscolhidaAlterada();
            };

            var imgItem = new TwinTechs.Controls.FastImage
            {
                HeightRequest = 56,
                WidthRequest = 56,
            };

            // The item's UrlImagem is given through Source on iOS and through ImageUrl on every
            // other platform.
            if(Device.OS == TargetPlatform.iOS)
            {
                imgItem.Source = item.UrlImagem;
            }
            else
            {
                imgItem.ImageUrl = item.UrlImagem;
            }

            stackSaladas.Children.Add(txtQuantidade);


            // All three parts sit in row 0, one per column.
            grid.Children.Add(imgItem, 0, 0);
            grid.Children.Add(stackitem, 1, 0);
            grid.Children.Add(stackSaladas, 2, 0);

            return grid;
        }

        /// <summary>
        /// Shared by all item rows; shows the alert an item raises, using its title, message and
        /// cancel text.
        /// </summary>
        async void Item_DisplayAlerta(object sender, EventArgs e)
        {
            var x = e as AlertaEventArgs;
            await DisplayAlert(x.Titulo, x.Mensagem, x.Cancelar);
        }


        public void GetItensPromocaoDia()
        {
            // Called from the constructor while allItems is still empty. Both branches add one row
            // per item, in list order.
            if (Restaurante.PromocaoDia.Tipo == "VARIADA")
            {
                GetItensPromocaoVariada();
            }
            else
            {
                GetItensPromocaoCombinada();
            }
        }

        public void GetItensPromocaoCombinada()
        {

            for (int i = 0; i < Restaurante.PromocaoDia.ListaItemPromocao.Count; i++)
            {
                var item = Restaurante.PromocaoDia.ListaItemPromocao[i];
                allItems.Children.Add(GetItemPromocao(item));
            }
            
        }

        public void GetItensPromocaoVariada()
        {
            foreach (var item in Restaurante.PromocaoDia.ListaItemPromocao)
            {
                allItems.Children.Add(GetItemPromocao(item));
            }
        }
    }

    /// <summary>
    /// Pairs a Subtipo label with an integer count.
    /// </summary>
    public class SubtipoQuantidade
    {
        public string Subtipo { get; set; }
        public int Quantidade { get; set; }
    }

}
