/*
 * Shows a three-step progress screen while an order is sent and then tracked until the restaurant
 * answers. When the page appears it posts the order. A blank reply swaps in a no-connection screen
 * and retries after 5 seconds, while a parsed reply fills step 1 and starts a one-second poll of
 * the order status. Once the status reports the order handled, the Estado value picks between an
 * approved screen with a button to the orders list and a refusal alert that returns to the master
 * page. The hardware back button is swallowed throughout.
 */
using Newtonsoft.Json;
using LanbeVik.View;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LanbeVik
{
	class EnviaPedidoPage : ContentPage
	{
		StackLayout stack;
		Label LblTitulo;
		Label lblInfoPedido;
		ActivityIndicator ringIndicator;
		AndamentoPedido andamentoPedido;
		/// <summary>
		/// Counts blank replies from the order post and is sent to Insights as the attempt number;
		/// nothing resets it.
		/// </summary>
		int timesToSend = 0;
		/// <summary>
		/// Static, so the guard against overlapping retries is shared by every instance of this
		/// page.
		/// </summary>
		static bool IsReconecting;
		ScrollView scroll;
		//painel status
		Image imagePasso1;
		/// <summary>
		/// Each step row pairs an image, a spinner and a label. The spinner runs until its step
		/// resolves, and the image then shows a check or reject icon.
		/// </summary>
		ActivityIndicator ringPasso1;
		Label lblPasso1;
		Image imagePasso2;
		ActivityIndicator ringPasso2;
		Label lblPasso2;
		Image imagePasso3;
		ActivityIndicator ringPasso3;
		Label lblPasso3;

		protected override void OnAppearing() {
			base.OnAppearing();
			GASConnect.Track_App_Page ("Envia Pedido Page");
			// Runs each time the page appears, so coming back to this page posts the order again.
			EnviaPedido ();
		}

		/// <summary>
		/// Async void: callers cannot await it, so control returns to them at the first await and
		/// the rest runs on its own.
		/// </summary>
		async void EnviaPedido ()
		{
			lblPasso1.Text = "Enviando pedido...";
			lblPasso2.Text = "Aguarde a aprovação.";

			var r = await Controle.PostHttpPedido ();



			// PostHttpPedido returns null on any exception, so a null or blank reply is treated as
			// no connection.
			if (string.IsNullOrWhiteSpace (r)) {
				timesToSend++;
				Xamarin.Insights.Track ("Sem conexão ao EnviarPedido", new Dictionary<string, string> {
					{"Tentativa", timesToSend.ToString()}
				});
				Reconect ();
				return;
			}
			
			// The reply must be AndamentoPedido JSON; its Mensagem fills step 1 and its IdPedido
			// drives the status poll.
			andamentoPedido = JsonConvert.DeserializeObject<AndamentoPedido> (r);

			ringPasso1.IsRunning = false;
			lblPasso1.Text = andamentoPedido.Mensagem;
			lblPasso1.TextColor = Color.White;
			imagePasso1.Source = "http://pedidos.example/aplicativos_imagem/check.png";

			// Not awaited: the polling loop keeps running after this method returns.
			AguardaAtendimento ();
			return;

		}


		public async void Reconect() {
			// Drops a second retry request while one is pending, so only one no-connection screen
			// and one resend happen at a time.
			if (IsReconecting) {
				return;
			}

			IsReconecting = true;

			this.Content = ContentSemConexao ();

			await Task.Delay (5000);

			this.Content = scroll;

			// EnviaPedido yields at its post, so the flag is cleared while that post is still in
			// flight; if it fails, it calls Reconect again with the guard already open.
			EnviaPedido ();

			IsReconecting = false;
		}

		/// <summary>
		/// Fallback content for the 5-second retry wait: the logo goes in an auto-height top row,
		/// and the sad face and notice fill the rest.
		/// </summary>
		public Grid ContentSemConexao () {
			Grid grid = new Grid ();
			grid.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (1, GridUnitType.Auto)
			});
			grid.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (1, GridUnitType.Star)
			});

			var lbl = new Label () {
				Text = "Sem conexão. Enviaremos o pedido novamente em 5 segundos. Aguarde...",
				TextColor = Color.White,
				FontAttributes = FontAttributes.Italic,
				FontSize = 12,
				XAlign = TextAlignment.Center
			};

			var lblSad = new Label () {
				Text = ":(",
				TextColor = Color.White,
				FontSize = 28,
				XAlign = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			StackLayout st = new StackLayout () {
				Orientation = StackOrientation.Vertical, 
				Padding = 10,
				HorizontalOptions = LayoutOptions.Center
			};

			st.Children.Add (lblSad);
			st.Children.Add (lbl);

			grid.Children.Add (GetStackLogo (), 0, 0);
			grid.Children.Add (st, 0, 1);

			return grid;
		}


		public async void AguardaAtendimento () {

			// Marks an order as placed for the rest of the app; the refusal branch sets it back to
			// false.
			Aplicativo.PedidoFeito = true;

			// Polls once a second with no limit until PedidoAtendido is true. Blank or failed
			// responses keep the previous state, and the loop tries again.
			while (!andamentoPedido.PedidoAtendido) {
				await Task.Delay (1000);

				// HttpGetString is an instance method, so a new Controle is created on each poll.
				var stringPedido = await new Controle().HttpGetString (string.Format("https://pedidos.example/jsonwebservice/verificaandamentopedido.aspx?pedido={0}", andamentoPedido.IdPedido));

				if (string.IsNullOrWhiteSpace (stringPedido))
					continue;

				andamentoPedido = JsonConvert.DeserializeObject<AndamentoPedido> (stringPedido);
			}

			lblPasso2.Text = andamentoPedido.Mensagem;
			lblPasso2.TextColor = Color.White;
			ringPasso2.IsRunning = false;

				// Only the exact string APROVADO counts as approval; any other Estado, including
				// null, takes the refusal path.
				if (andamentoPedido.Estado == "APROVADO") {
					imagePasso2.Source = "http://pedidos.example/aplicativos_imagem/check.png";
					lblPasso3.Text = string.Format ("Agradecemos a preferência! Agora é só esperar. O pedido será finalizado em até {0}", Aplicativo.Restaurante.TempoEspera );
					lblPasso3.TextColor = Color.White;
					ringPasso3.IsRunning = false;
					// Leaves the step messages on screen for 5 seconds before the page content is
					// replaced.
					await Task.Delay (5000);
					this.Content = StackPedidoAprovado ();
				} else {
					Aplicativo.PedidoFeito = false;
					imagePasso2.Source = "http://pedidos.example/aplicativos_imagem/reject.png";
					lblPasso3.Text = "Em 5 segundos você será redirecionado para o menu principal.";
					lblPasso3.TextColor = Color.White;
					ringPasso3.IsRunning = false;
					await Task.Delay (3000);
					await DisplayAlert("Pedido recusado.", string.Format("Que pena, seu pedido foi recusado. Esta mensagem descreve o motivo: {0}", andamentoPedido.Mensagem), "Tentar novamente.");
					// Pops this page first, then moves navigation to the master page.
					await NavegacaoPage.NavegacaoAtual.PopAsync();
					await NavegacaoPage.NavegacaoAtual.MoverParaMasterPage();
				}


		}

		public StackLayout StackPedidoAprovado() {
			StackLayout st = new StackLayout () {
				Orientation = StackOrientation.Vertical
			};

			st.Children.Add (GetStackLogo ());

			Label lblTempoEspera = new Label () {
				Text = string.Format("Obrigado. Tempo de espera: {0}", Aplicativo.Restaurante.TempoEspera),
				TextColor = Color.White,
				XAlign = TextAlignment.Center,
				FontSize = 14
			};

			Label lblMensagemAdd = new Label () {
				Text = String.Format ("Você ja pode sair do aplicativo."),
				TextColor = Color.White,
				XAlign = TextAlignment.Center,
				FontSize = 12,
				FontAttributes = FontAttributes.Italic
			};

            Image imageClock = new Image()
            {
                Source = "http://pedidos.example/aplicativos_imagem/clock.png",
                WidthRequest = 48,
                HeightRequest = 48,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 0.8
            };

            st.Children.Add (lblTempoEspera);
            st.Children.Add(imageClock);
			st.Children.Add (lblMensagemAdd);

			Button button = new Button () {
				Text = "Ver pedidos",
				TextColor = Color.Black,
				BackgroundColor = Color.FromHex ("FFFF7B1E"),
				HeightRequest = 30
			};

			if (Device.OS == TargetPlatform.Android) 
				button.FontSize = 12;

			// Sets ExibeInicioPedidosRealizados before leaving, then pops this page, moves to the
			// master page and pushes AguardaPedidoPage on top.
			button.Clicked += async (sender, e) => {
				Aplicativo.ExibeInicioPedidosRealizados = true;
				await NavegacaoPage.NavegacaoAtual.PopAsync();
				await NavegacaoPage.NavegacaoAtual.MoverParaMasterPage();
				await NavegacaoPage.NavegacaoAtual.PushAsync(new AguardaPedidoPage());
			};

			st.Children.Add (button);


			return st;
		}

		/// <summary>
		/// Builds every control before OnAppearing runs, since EnviaPedido writes to the step
		/// labels and spinners straight away.
		/// </summary>
		public EnviaPedidoPage() {

			stack = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Padding = 10
			};

			LblTitulo = new Label {
				Text = "Enviando pedido. Aguarde...",
				TextColor = Color.White,
				FontSize = 16,
				YAlign = TextAlignment.Center,
				XAlign = TextAlignment.Center,
                FontAttributes = FontAttributes.Italic
			};

			lblInfoPedido = new Label {
				TextColor = Color.FromHex ("FFFF7B1E"),
				FontSize = 14,
				YAlign = TextAlignment.Center,
				XAlign = TextAlignment.Center
			};

			ringIndicator = new ActivityIndicator {
				IsRunning = true,
				Color = Color.FromHex ("FFFF7B1E")
			};

			// Non-null placeholder until the first server reply replaces it.
			andamentoPedido = new AndamentoPedido ();

			scroll = new ScrollView ();

			//painel status
			imagePasso1 = new Image () {
				HeightRequest = 24,
				WidthRequest = 24
			};

			ringPasso1 = new ActivityIndicator () {
				IsRunning = true
			};

			lblPasso1 = new Label () {
				FontSize = 14,
				TextColor = Color.Gray,
				YAlign = TextAlignment.Center
			};

			imagePasso2 = new Image () {
				HeightRequest = 24,
				WidthRequest = 24
			};

			ringPasso2 = new ActivityIndicator () {
				IsRunning = true
			};

			lblPasso2 = new Label () {
				FontSize = 14,
				TextColor = Color.Gray,
				YAlign = TextAlignment.Center
			};


			imagePasso3 = new Image () {
				HeightRequest = 24,
				WidthRequest = 24
			};

			ringPasso3 = new ActivityIndicator () {
				IsRunning = true
			};

			lblPasso3 = new Label () {
				FontSize = 14,
				TextColor = Color.Gray,
				YAlign = TextAlignment.Center
			};

			this.Title = "Andamento do pedido";

			this.BackgroundColor = Color.FromHex ("FF00762B");
			stack.Children.Add (GetStackLogo ());
			stack.Children.Add (GetPasso1 ());
			stack.Children.Add (GetPasso2 ());
			stack.Children.Add (GetPasso3 ());
			// Replaces the earlier empty ScrollView; this instance is the one Reconect restores
			// after the retry wait.
			scroll = new ScrollView () {
				Content = stack
			};
			Content = scroll;

		}

		/// <summary>
		/// Creates new controls on each call, because a Xamarin.Forms view has a single parent.
		/// This lets the header appear in the main stack, the no-connection grid and the approved
		/// screen.
		/// </summary>
		public StackLayout GetStackLogo() {
			Image imageJapa = new Image () {
				Source = "logo.png",
				HeightRequest = 32,
				WidthRequest = 32
			}; 

			Label lblPonto = new Label () {
				Text = "RenvoTor",
				TextColor = Color.White,
				FontSize = 18,
				YAlign = TextAlignment.Center
			};

			Label lblJapa = new Label () {
				Text = "TordaDex",
				TextColor = Color.FromHex ("FFFF7B1E"),
				FontSize = 18,
				YAlign = TextAlignment.Center
			};

			StackLayout st = new StackLayout () {
				Orientation = StackOrientation.Horizontal, 
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(0,0,0, 10)
			};

			if (Device.OS != TargetPlatform.Android) 
				//Android n tem a imagem.
				st.Children.Add (imageJapa);

			st.Children.Add (lblPonto);
			st.Children.Add (lblJapa);

			return st;
		}

		/// <summary>
		/// Unlike GetStackLogo, the row reuses the page's step controls instead of creating new
		/// ones.
		/// </summary>
		public StackLayout GetPasso1 ( ){
			StackLayout stack = new StackLayout {
				Orientation = StackOrientation.Horizontal
			};

			stack.Children.Add (imagePasso1);
			stack.Children.Add (ringPasso1);
			stack.Children.Add (lblPasso1);

			return stack;
		}

		public StackLayout GetPasso2 () {
			StackLayout stack = new StackLayout {
				Orientation = StackOrientation.Horizontal
			};

			stack.Children.Add (imagePasso2);
			stack.Children.Add (ringPasso2);
			stack.Children.Add (lblPasso2);

			return stack;
		}

		public StackLayout GetPasso3 () {
			StackLayout stack = new StackLayout {
				Orientation = StackOrientation.Horizontal
			};

			stack.Children.Add (imagePasso3);
			stack.Children.Add (ringPasso3);
			stack.Children.Add (lblPasso3);

			return stack;
		}



		/// <summary>
		/// Returning true consumes the hardware back press, so the user cannot leave while the
		/// order is being sent or tracked.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}

	}
}
