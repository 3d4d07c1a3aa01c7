/*
 * Builds the order-confirmation screen, where the customer picks delivery or pickup, a payment
 * method and, for delivery, an address before sending the order. Entries and labels are bound to a
 * ConfirmacaoPedidoViewModel, and view-model events feed back into the page: neighborhood
 * suggestions fill BtnSuggest, and a finished address lookup fills the address fields. The two
 * preference buttons show or hide address rows by their fixed positions in stackContent, so those
 * positions depend on the order in which the rows are added. Finishing checks the fields, asks for
 * confirmation twice, copies the address and payment into the static Aplicativo.ClienteFb and
 * Pedido, then navigates to EnviaPedidoPage.
 */
using System;
using Xamarin.Forms;
using LanbeVik.ViewModel;
using LanbeVik.View;
using Xamarin;
using System.Threading.Tasks;
using LanbeVik.Model;

namespace LanbeVik
{
	public class ConfirmacaoPedidoPage : ContentPage
	{
		/// <summary>
		/// One view model per page; it is both the BindingContext and the source of the suggestion
		/// and address-lookup events.
		/// </summary>
		ConfirmacaoPedidoViewModel ConfirmacaoPedidoViewModel = new ConfirmacaoPedidoViewModel();
		Entry TxtBairro, TxtRua, TxtNumero, TxtCidade;
		Editor TxtObs;
		Label lblValorFrete;
		/// <summary>
		/// Static, so these values are shared by every instance of the page rather than held per
		/// page.
		/// </summary>
		public static string Latitude { get; set; }
		public static string Longitude { get; set; }
		public static string Address { get; set; }
		public static string AddressText { get; set; }
		public static string LocationText { get; set; }
		Button BtnSuggest;
		Label lblValorTotal;
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Reports the page name to GASConnect each time the page is shown, not only on its
			// first construction.
			GASConnect.Track_App_Page("Confirmação Pedido Page");
		}

		public ConfirmacaoPedidoPage()
		{
			// Subscribed before any control exists; the handler writes to BtnSuggest, which is
			// created later in this constructor.
			ConfirmacaoPedidoViewModel.SugestaoBairroTextChanged += ConfirmacaoPedidoViewModel_SugestaoBairroTextChanged;
			BindingContext = ConfirmacaoPedidoViewModel;

			Title = "Confirmação";
			BackgroundColor = Color.FromHex("FF00762B");
			StackLayout StackLayoutConfirmacao = new StackLayout();

			lblValorTotal = new Label
			{
				TextColor = Color.Black,
				FontSize = 15,
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,

			};
			Label lblTempoEspera = new Label()
			{
				TextColor = Color.Black,
				FontSize = 15,
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
			};
			lblValorFrete = new Label
			{
				TextColor = Color.Black,
				FontSize = 15,
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
			};

			lblValorTotal.SetBinding(Label.TextProperty, new Binding("ValorTotal"));
			lblValorFrete.SetBinding(Label.TextProperty, new Binding("TaxaEntrega", BindingMode.TwoWay));
			lblTempoEspera.SetBinding(Label.TextProperty, new Binding("TempoEspera"));

			Grid StackValores = new Grid
			{
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				Padding = new Thickness(10, 0),
			};

			Grid GridVertical = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } }
			};

			// One column with three rows: delivery fee in row 0, total in row 1, waiting time in
			// row 2.
			StackValores.Children.Add(lblValorFrete, 0, 0);
			StackValores.Children.Add(lblValorTotal, 0, 1);
			StackValores.Children.Add(lblTempoEspera, 0, 2);
			StackLayout stackContent = new StackLayout { Padding = new Thickness(10, 0) };

			StackLayoutConfirmacao.Children.Add(StackValores);
			Entry TxtFormaDesc = new Entry
			{
				Placeholder = "Troco em R$",
				BackgroundColor = Color.White,
				TextColor = Color.Black
			};
			
			Picker formaPagamento = new Picker { Title = "Selecione um método", VerticalOptions = LayoutOptions.CenterAndExpand};

			TxtFormaDesc.SetBinding(Entry.TextProperty,new Binding("DescricaoPagamento"));
			TxtFormaDesc.SetBinding (Entry.PlaceholderProperty, new Binding ("PlaceholderDescricaoPagamento"));
			// The picker's index is used to index Aplicativo.Restaurante.FormasPagamento, while
			// its items come from the view model's OpcoesPagamento, so both lists must be in the
			// same order.
			formaPagamento.SelectedIndexChanged += (sender, e) => {
				ConfirmacaoPedidoViewModel.PlaceholderDescricaoPagamento = Aplicativo.Restaurante.FormasPagamento [formaPagamento.SelectedIndex];
			};

			foreach (string op in ConfirmacaoPedidoViewModel.OpcoesPagamento)
				formaPagamento.Items.Add (op);
			// The handler is already attached, so selecting index 0 here also sets the change
			// field's placeholder for the first payment method.
			formaPagamento.SelectedIndex = 0;
			GridVertical.Children.Add(formaPagamento);

			Label lblPagamento = new Label {
				Text = "Pagamento",
				TextColor = Color.White,
				FontSize = 13
			};
			Label lblEndereco = new Label {
				TextColor = Color.White,
				Text = "Endereço",
				FontSize = 13
			};

			TxtBairro = new Entry
			{
				Placeholder = "Bairro",
				BackgroundColor = Color.White,
				TextColor = Color.Black
			};

			

			TxtRua = new Entry
			{
				Placeholder = "Logradouro",
				BackgroundColor = Color.White,
				TextColor = Color.Black

			};

			TxtNumero = new Entry
			{
				Placeholder = "Nº",
				BackgroundColor = Color.White,
				TextColor = Color.Black
			};

			TxtCidade = new Entry {
				Placeholder = "Cidade",
				Text = "Rio das Ostras",
				BackgroundColor = Color.White,
				TextColor = Color.Black
			};

			Label LblInfoEndereco = new Label
			{
				
				FontSize = 11,
				TextColor = Color.White,
				Text = "Se necessário, descreva seu endereço detalhadamente.",
				FontAttributes = FontAttributes.Italic,
			};
			TxtObs = new Editor
			{
				HeightRequest = 60

			};

			TxtBairro.SetBinding(Entry.TextProperty, new Binding("Bairro", BindingMode.TwoWay));
			TxtRua.SetBinding(Entry.TextProperty, new Binding("Logradouro", BindingMode.TwoWay));
			TxtNumero.SetBinding(Entry.TextProperty, new Binding("Numero", BindingMode.TwoWay));
			TxtCidade.SetBinding(Entry.TextProperty, new Binding("Cidade", BindingMode.TwoWay));
			TxtObs.SetBinding(Editor.TextProperty, new Binding("Observacao", BindingMode.TwoWay));


			Grid gridInLine = new Grid
			{
				ColumnDefinitions =
						{
							new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
							new ColumnDefinition{Width= new GridLength(60)}
						}
			};



			Button btnFinalizar = new Button
			{
				Text = "Finalizar compra",
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				TextColor = Color.White,
				HeightRequest = 40,
				FontSize = 14
			};

			// Validation differs by mode: delivery needs neighborhood, city, street, number and
			// payment description; pickup needs only the payment description. The observation box
			// may always be empty.
			btnFinalizar.Clicked += async (sender, e) => {
				// Checar campos em branco
				if (Pedido.ReceberEmCasa)
				{
					if (string.IsNullOrWhiteSpace(TxtBairro.Text) || string.IsNullOrWhiteSpace(TxtCidade.Text) || string.IsNullOrWhiteSpace(TxtFormaDesc.Text) || string.IsNullOrWhiteSpace(TxtNumero.Text) || string.IsNullOrWhiteSpace(TxtRua.Text))
					{
						await DisplayAlert("Campos em branco", "Verifique todos os campos e tente novamente. Apenas a observação pode ser deixada em branco.", "Ok");
						return;
					}
					// A fee of zero is taken to mean the neighborhood has no delivery rate, and
					// the order is blocked.
					if (Pedido.ReceberEmCasa && Pedido.ValorTaxaEntrega == 0)
					{
						await DisplayAlert("Endereço não encontrado.", "O bairro digitado não se encontra em nossos dados, por isso não será possível realizar o pedido. Verifique novamente ou entre em contato através do nosso telefone " + Aplicativo.Restaurante.telefone, "Entendi");
						Insights.Track("Bairro não encontrado", new System.Collections.Generic.Dictionary<string, string>{{"Bairro",Aplicativo.ClienteFb.Bairro}});
						return;
					}
				}
				else {
					if (string.IsNullOrWhiteSpace(TxtFormaDesc.Text))
					{
						await DisplayAlert("Campos em branco", "Digite a descrição do pagamento.", "Ok");
						return;
					}
				}
				// Confirma informações de endereço e pagamento
				var atualizaEndereco = await DisplayAlert("Confirma a forma de pagamento e endereço (ou retirar no restaurante)?", "Se estiver tudo correto clique em confirmar ou voltar para editar.", "Confimar", "Voltar e editar");
				if (!atualizaEndereco)return;

				var confirma = await DisplayAlert("Esta ação não pode ser desfeita!","Confirma o envio do pedido? Caso já tenha verificado seu endereço (ou retirar no local), forma de pagamento, pedido e tempo de espera clique em confirmar para enviar seu pedido.","Confimar", "Voltar e editar");
				if (atualizaEndereco && confirma)
				{
					if (Pedido.ReceberEmCasa)
					{
						// The neighborhood is stored upper-cased; the other address fields are
						// kept as typed.
						Aplicativo.ClienteFb.Bairro = TxtBairro.Text.ToUpper ();
						Aplicativo.ClienteFb.Cidade = TxtCidade.Text;
						Aplicativo.ClienteFb.Rua = TxtRua.Text;
						Aplicativo.ClienteFb.NumeroRua = TxtNumero.Text;
						Aplicativo.ClienteFb.ObsEndereco = TxtObs.Text;
					}
					// Uses the same picker index as the placeholder handler, so it depends on the
					// list alignment noted above.
					Pedido.FormaPagamento = Aplicativo.Restaurante.FormasPagamento [formaPagamento.SelectedIndex];
					Pedido.DescricaoFormaPagamento = TxtFormaDesc.Text;
				
					if (Pedido.ReceberEmCasa)
					{
						// Delivery sends EnviaPedidoPage through the shared NavegacaoPage stack:
						// pop to root, pop once more, then push. Pickup shows it modally in its
						// own navigation bar instead.
						await NavegacaoPage.NavegacaoAtual.PopToRootAsync ();
						await NavegacaoPage.NavegacaoAtual.PopAsync ();
						await NavegacaoPage.NavegacaoAtual.PushAsync (new EnviaPedidoPage ());
					}
					else
					{
						await this.Navigation.PushModalAsync (new NavigationPage (new EnviaPedidoPage ()) {
							BarBackgroundColor = Color.FromHex("FF00762B"),
							BarTextColor = Color.White
						});
					}
					// Taken off this page's navigation stack after either path.
					this.Navigation.RemovePage (this);
				}
			};

			BtnSuggest = new Button
			{
				HeightRequest = 30,
				FontSize = 12,
				TextColor = Color.White
			};

			// The street fills the star column and the number gets the fixed 60-unit column.
			gridInLine.Children.Add(TxtRua, 0, 0);
			gridInLine.Children.Add(TxtNumero, 1, 0);

			StackLayout stackPreferencia = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};
			// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so
			// Android buttons get font size 13 and the others 14.
			int tamanhoFonteBotao = Device.OnPlatform(14, 13, 14);

			Button BtnRetirarRest = new Button
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Retirar no Restaurante",
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				TextColor = Color.White,
				HeightRequest = 32,
				FontSize = tamanhoFonteBotao
			};

			Button BtnReceberCasa = new Button
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Receber em Casa",
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				TextColor = Color.White,
				HeightRequest = 32,
				FontSize = tamanhoFonteBotao
			};

			Label lblPreferencia = new Label {
				Text = "Preferência",
				TextColor = Color.White,
				FontSize = 13
			};

			stackPreferencia.Children.Add(BtnReceberCasa);
			stackPreferencia.Children.Add(BtnRetirarRest);
			stackContent.Children.Add(lblPreferencia);
			stackContent.Children.Add(stackPreferencia);
			stackContent.Children.Add(lblPagamento);
			stackContent.Children.Add(GridVertical);
			stackContent.Children.Add(TxtFormaDesc);

			StackLayout StackView = new StackLayout();
			StackView.Children.Add(lblEndereco);

			Button BtnUltimoEndereco = new Button
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Usar Último Endereço",
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				TextColor = Color.White,
				HeightRequest = 32,
				FontSize = tamanhoFonteBotao
			};
			// The button both runs the view model's UsarUltimoEnderecoCommand and has the Clicked
			// handler below. The command result arrives through OnBuscarEndereco.
			BtnUltimoEndereco.SetBinding(Button.CommandProperty, new Binding("UsarUltimoEnderecoCommand"));

			StackLayout stackBuscaEndereco = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = 5
			};
			Label lblBuscaEndereco = new Label
			{
				TextColor = Color.White,
				FontSize = 13
			};
			lblBuscaEndereco.SetBinding(Label.TextProperty, new Binding("BuscaEndereco"));

			ActivityIndicator ringBusca = new ActivityIndicator
			{
				IsEnabled = false
			};
			

			StackView.Children.Add(BtnUltimoEndereco);
			StackView.Children.Add(stackBuscaEndereco);
			// Clears the address fields and shows the spinner and status label while the last
			// address is looked up.
			BtnUltimoEndereco.Clicked += (sender, e) =>
			{
				TxtCidade.Text = "";
				TxtBairro.Text = "";
				TxtRua.Text = "";
				TxtNumero.Text = "";
				TxtObs.Text = "";
				ringBusca.IsRunning = true;
				stackBuscaEndereco.Children.Add(ringBusca);
				stackBuscaEndereco.Children.Add(lblBuscaEndereco);

			};

			// Stops the spinner whether or not an address was found. On a hit, writing the Text
			// properties also pushes the values into the view model through the two-way bindings.
			ConfirmacaoPedidoViewModel.OnBuscarEndereco += (object sender, EventArgs e) =>
			{
				ringBusca.IsRunning = false;
				if (((ViewModel.BuscaEnderecoEventArgs)e).Encontrado)
				{
					TxtCidade.Text = ((BuscaEnderecoEventArgs)e).Endereco.Cidade;
					TxtBairro.Text = ((BuscaEnderecoEventArgs)e).Endereco.Bairro;
					TxtRua.Text = ((BuscaEnderecoEventArgs)e).Endereco.Logradouro;
					TxtNumero.Text = ((BuscaEnderecoEventArgs)e).Endereco.Numero;
					TxtObs.Text = ((BuscaEnderecoEventArgs)e).Endereco.Observacao;
				}
			};

			stackContent.Children.Add (StackView);
			stackContent.Children.Add(TxtCidade);
			stackContent.Children.Add(BtnSuggest);
			stackContent.Children.Add(TxtBairro);
			stackContent.Children.Add(gridInLine);
			stackContent.Children.Add(LblInfoEndereco);
			stackContent.Children.Add(TxtObs);
			stackContent.Children.Add(btnFinalizar);
			StackLayoutConfirmacao.Children.Add(stackContent);

			// Delivery is the default mode, matching the address rows, which start visible.
			Pedido.ReceberEmCasa = true;

			//Receber em Casa
			BtnReceberCasa.Clicked += (sender, e) =>
			{
				// Children of stackContent by position: 0 preference label, 1 preference buttons,
				// 2 payment label, 3 picker grid, 4 change entry, 5 address header and
				// last-address button, 6 city, 7 suggestion button, 8 neighborhood, 9 street and
				// number, 10 hint label, 11 observation, 12 finish button. Indices 5, 6 and 8
				// through 11 are the address rows.
				Pedido.ReceberEmCasa = true;
				stackContent.Children[5].IsVisible = true;
				stackContent.Children[6].IsVisible = true;
				stackContent.Children[8].IsVisible = true;
				stackContent.Children[9].IsVisible = true;
				stackContent.Children[10].IsVisible = true;
				stackContent.Children[11].IsVisible = true;
				// Lets the view model refresh the fee display after the mode change.
				ConfirmacaoPedidoViewModel.NotifyTaxaEntrega();
			};

			//Retirar no Restaurante
			BtnRetirarRest.Clicked += (sender, e) =>
			{
				Pedido.ReceberEmCasa = false;
				stackContent.Children[5].IsVisible = false;
				stackContent.Children[6].IsVisible = false;
				stackContent.Children[8].IsVisible = false;
				stackContent.Children[9].IsVisible = false;
				stackContent.Children[10].IsVisible = false;
				stackContent.Children[11].IsVisible = false;
				ConfirmacaoPedidoViewModel.NotifyTaxaEntrega();
			};
			// The suggestion button, position 7, is left out of the mode toggles. It stays hidden
			// except while the neighborhood entry has focus.
			stackContent.Children[7].IsVisible = false;
			// Sugestao bairro mostra/esconde
			TxtBairro.Focused += (object sender, FocusEventArgs e) =>
			{
				stackContent.Children[7].IsVisible = true;
			};
			TxtBairro.Unfocused += delegate
			{
				stackContent.Children[7].IsVisible = false;

			};
			BtnSuggest.Clicked += (object sender, EventArgs e) =>
			{
				// Writes the suggested name into the view model's Bairro, the property TxtBairro
				// is bound to.
				ConfirmacaoPedidoViewModel.Bairro = BtnSuggest.Text;
			};

			// Building 
			ScrollView scrollViewBasic = new ScrollView();
			scrollViewBasic.Content = StackLayoutConfirmacao;
			Content = scrollViewBasic;
		}

		/// <summary>
		/// Copies each suggestion the view model raises onto the suggestion button's text.
		/// </summary>
		void ConfirmacaoPedidoViewModel_SugestaoBairroTextChanged(object sender, EventArgs e)
		{
			BtnSuggest.Text = ((SugestaoBairroEventArgs)e).SugestaoBairro;
		}

		/// <summary>
		/// Does nothing on Android. On other platforms it checks Aplicativo.ClienteFb.IsEnderecoSet
		/// every 3 seconds on a pool thread until it becomes true, then fills city, neighborhood
		/// and street from that customer. The loop has no time limit.
		/// </summary>
		public async void VerificaLocal()
		{
			if (Device.OS == TargetPlatform.Android)
				return;
			
			try  {
				await Task.Run (() => {
					while (!Aplicativo.ClienteFb.IsEnderecoSet)
						Task.Delay (3000).Wait ();
				});
				TxtCidade.Text = Aplicativo.ClienteFb.Cidade;
				TxtBairro.Text = Aplicativo.ClienteFb.Bairro;
				TxtRua.Text = Aplicativo.ClienteFb.Rua;

			} catch (Exception e) {
				// Adds HereMapsAPI.ToDebug to the exception message in the alert.
				DisplayAlert("Erro ao localizar endereço. ", e.Message+HereMapsAPI.ToDebug, "Cancelar");
			}
		}
	}
}
