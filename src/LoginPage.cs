/*
 * Runs the app's sign-in as one page that swaps its Content among screens built on demand: the
 * login choice, email sign-up, email login, a loading spinner, a no-connection notice, a welcome
 * card and a form to complete a Facebook registration. Each screen method builds fresh views, and
 * their buttons replace Content with another screen. The actual work goes to the
 * ControleConfiguracaoAutenticacaoApp passed to the constructor. Facebook login runs in a modal
 * page, and its OnLogFacebook event resumes the flow here. OnAppearing logs in again from a stored
 * registration, by its type, before calling MoverParaPagina, and profile data is read from and
 * written to the shared Aplicativo.ClienteFb.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using LanbeVik.Model;
using LanbeVik.Control;

namespace LanbeVik
{
	/// <summary>
	/// Every screen method puts GetStackLogo in row 0, column 0 of a grid and its body below it, so
	/// the header stays the same while Content changes.
	/// </summary>
	class LoginPage : ContentPage
	{
		/// <summary>
		/// Set once in the constructor and used by every handler and by OnAppearing; the
		/// constructor dereferences it at once, so it must not be null.
		/// </summary>
		ControleConfiguracaoAutenticacaoApp ControleAutenticacao;
		/// <summary>
		/// Picks the first screen from JaTemCadastro: with a stored registration it shows the
		/// spinner, because OnAppearing will then log in; otherwise it shows the choice screen. The
		/// OnLogFacebook subscription is how the modal Facebook page hands its token back to this
		/// page.
		/// </summary>
		public LoginPage(ControleConfiguracaoAutenticacaoApp controleApp)
		{
			this.BackgroundColor = Color.FromHex("FF00762B");

			if (Device.OS == TargetPlatform.Android)
				Icon = new FileImageSource { File = "" };
				
			Title = "Login";
			ControleAutenticacao = controleApp;
			if (ControleAutenticacao.JaTemCadastro)
			{
				Content = ContentLoadInfo();
			}
			else {
				Content = LoginScreenGrid();
			}

			ControleAutenticacao.OnLogFacebook += ControleAutenticacao_OnLogFacebook;

		}

		/// <summary>
		/// Resumes Facebook login once the modal page reports a token. The modal is popped first so
		/// this page shows again, then the screen moves from loading to welcome. The calls must run
		/// in order: VerificarCadastroFacebook needs the account string returned by
		/// CadastraComFacebook, and the token is saved with its expiry before the phone check
		/// decides the next screen.
		/// </summary>
		async void ControleAutenticacao_OnLogFacebook(object sender, Control.AutenticouFacebookEventArgs e)
		{
			await View.NavegacaoPage.NavegacaoAtual.Navigation.PopModalAsync();

			Content = ContentLoadInfo();

			// RECUPERA CLIENTE REGISTRADO
			string strConta = await ControleAutenticacao.CadastraComFacebook(e.Token);
			// The welcome card reads name and picture from Aplicativo.ClienteFb and stays up while
			// the remaining calls run.
			Content = ContentBoasVindas();

			VerificaCadastro verificacao = await ControleAutenticacao.VerificarCadastroFacebook(strConta);

			await ControleAutenticacao.AtualizaTokenFacebook(e.DataExpiracao, e.Token);

			// Set before the phone check, so the client counts as logged in even when the
			// completion form comes next.
			Aplicativo.ClienteFb.EstaLogado = true;

			if (verificacao.TemTelefone == false) // SE NAO TEM O NUMERO DE TELEFONE, PRECISA CADASTRAR
			{
				
				Content = SolicitaTelefoneCompletaCadastroGrid();
			}
			else
			{
				//SE TEM NUMERO DE TELEFONE, REDIRECIONA PARA CARDAPIO
				await View.NavegacaoPage.NavegacaoAtual.PopToRootAsync();
			}

		}


		void BtnCadastraEmail_Clicked(object sender, EventArgs e)
		{
			Content = CadastrarUsandoEmail();
		}

		/// <summary>
		/// Three rows: logo and notice take their natural height (Auto), and the button stack takes
		/// the rest (Star). The Facebook button opens the modal login; the two email buttons swap
		/// Content for the sign-up or login form.
		/// </summary>
		public Grid LoginScreenGrid()
		{
			Grid gridLayout = new Grid();
			gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


			StackLayout stackTexto = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 20) };
			stackTexto.Children.Add(new Label()
			{
				Text = "É necessário um pequeno cadastro para usar.",
				FontAttributes = FontAttributes.Italic,
				TextColor = Color.White,
				FontSize = 12,
				YAlign = TextAlignment.Center,
				XAlign = TextAlignment.Center
			});



			StackLayout btnStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };

			Button btnEntrar = new Button
			{
				Text = "Entrar/Cadastrar usando facebook",
				Image = new FileImageSource { File = "logofb.png" },
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.FromHex("3b5998"),
				TextColor = Color.White
			};

			btnEntrar.Clicked += BtnFacebook_Clicked;

			Button btnCadastroEmail = new Button
			{
				Text = "Cadastre-se usando email",
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				TextColor = Color.White
			};

			btnCadastroEmail.Clicked += BtnCadastraEmail_Clicked;

			Button btnLoginEmail = new Button
			{
				Text = "Entre usando email",
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				TextColor = Color.White

			};
			// The login form is rebuilt on each click, so its fields are filled again from
			// login_email.txt every time.
			btnLoginEmail.Clicked += (sender, e) => 
			{
				Content = LogarUsandoEmail();
			};

			StackLayout stackBtnCadastroEmail = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0,10)};

			stackBtnCadastroEmail.Children.Add(btnCadastroEmail);
			stackBtnCadastroEmail.Children.Add(btnLoginEmail);

			btnStack.Children.Add(btnEntrar);
			btnStack.Children.Add(stackBtnCadastroEmail);


			// Rows 0, 1 and 2 match the three row definitions above, in the same order.
			gridLayout.Children.Add(GetStackLogo(), 0, 0);
			gridLayout.Children.Add(stackTexto, 0, 1);
			gridLayout.Children.Add(btnStack, 0, 2);


			return gridLayout;
		}

		/// <summary>
		/// Returns a new stack on each call, so each screen owns its own header. The logo image is
		/// added only off Android; on Android only the two text labels show.
		/// </summary>
		public StackLayout GetStackLogo()
		{
			Image logo = new Image { Source = "logo.png", HeightRequest = 48, WidthRequest = 48 };
			Label descricao = new Label { Text = "RenvoTor", TextColor = Color.White, FontSize = 20, YAlign = TextAlignment.Center };
			Label descricao2 = new Label { Text = "TordaDex", TextColor = Color.FromHex("FFFF7B1E"), FontSize = 20, YAlign = TextAlignment.Center };
			StackLayout stackLogo = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(0, 20, 0, 0) };

			if (Device.OS != TargetPlatform.Android)
			{
				stackLogo.Children.Add(logo);
			}
			
			stackLogo.Children.Add(descricao);
			stackLogo.Children.Add(descricao2);
			return stackLogo;
		}

		/// <summary>
		/// Email sign-up form in a vertical ScrollView. Enviar checks the fields on the device,
		/// replaces the form row with a progress stack and sends every field to the registration
		/// service in one GET request; the service's reply text is then shown as the result.
		/// </summary>
		public ScrollView CadastrarUsandoEmail()
		{
			Grid gridContent = new Grid();
			gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			Label lblBemVindo = new Label { Text = string.Format("Faça o cadastro"), FontSize = 20, TextColor = Color.White, XAlign = TextAlignment.Center };
			StackLayout stackBemVindo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackBemVindo.Children.Add(lblBemVindo);

			Label lblDados = new Label { Text = "Seus dados não serão publicados", TextColor = Color.White, XAlign = TextAlignment.Center, FontAttributes = FontAttributes.Italic, FontSize = 12 };
			StackLayout stackDados = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackDados.Children.Add(lblDados);



			Entry TxtDDD = new Entry { Placeholder = "DDD", WidthRequest = 55, BackgroundColor = Color.White, TextColor = Color.Black, Keyboard = Keyboard.Numeric };
			Entry TxtNumero = new Entry { Placeholder = "Número", BackgroundColor = Color.White, TextColor = Color.Black, Keyboard = Keyboard.Telephone, HorizontalOptions = LayoutOptions.FillAndExpand };

			StackLayout stackTelefone = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };

			Button btnEnviar = new Button { Text = "Enviar", BackgroundColor = Color.FromHex("FFFF7B1E"), TextColor = Color.White, WidthRequest = 100 };
			ActivityIndicator ring = new ActivityIndicator
			{
				IsRunning = false,
				Color = Color.FromHex("FFFF7B1E")

			};
			stackTelefone.Children.Add(TxtDDD);
			stackTelefone.Children.Add(TxtNumero);

			Label lblNome = new Label { Text = "Nome completo", FontSize = 13, TextColor = Color.White };
			Label lblEmail = new Label { Text = "Email válido", FontSize = 13, TextColor = Color.White };
			Label lblSenha = new Label { Text = "Senha (maior que 6 dígitos)", FontSize = 13, TextColor = Color.White };
			Label lblCelular = new Label { Text = "Celular com DDD", FontSize = 13, TextColor = Color.White };
			Label lblConfirmarSenha = new Label { Text = "Repita sua senha", FontSize = 13, TextColor = Color.White };

			Label lblMsgEmailValidado = new Label { Text = "Você receberá um código para validar seu email", FontSize = 12, TextColor = Color.White, FontAttributes = FontAttributes.Italic };

			Entry TxtNome = new Entry { Placeholder = "Nome completo", BackgroundColor = Color.White, TextColor = Color.Black };
			Entry TxtEmail = new Entry { Placeholder = "Email", BackgroundColor = Color.White, TextColor = Color.Black };
			Entry TxtSenha = new Entry { Placeholder = "Senha", BackgroundColor = Color.White, TextColor = Color.Black, IsPassword = true };
			Entry TxtConfirmarSenha = new Entry { Placeholder = "Repita a senha", BackgroundColor = Color.White, TextColor = Color.Black, IsPassword = true };

			StackLayout stackCadastro = new StackLayout { Orientation = StackOrientation.Vertical };

			stackCadastro.Children.Add(lblNome);
			stackCadastro.Children.Add(TxtNome);
			stackCadastro.Children.Add(lblCelular);
			stackCadastro.Children.Add(stackTelefone);
			stackCadastro.Children.Add(lblEmail);
			stackCadastro.Children.Add(TxtEmail);
			stackCadastro.Children.Add(lblSenha);
			stackCadastro.Children.Add(TxtSenha);
			stackCadastro.Children.Add(lblConfirmarSenha);
			stackCadastro.Children.Add(TxtConfirmarSenha);
			stackCadastro.Children.Add(lblMsgEmailValidado);
			
			// After a successful send this same button is relabelled and moved into the result
			// stack; in both places it returns to the choice screen.
			Button BtnVoltar = new Button { Text = "Voltar", BackgroundColor = Color.FromHex("FFFF7B1E"), TextColor = Color.White, HeightRequest = 30 };
			BtnVoltar.Clicked += (sender, e) =>
			{
				Content = LoginScreenGrid();
			};

			if (Device.OS == TargetPlatform.Android)
				BtnVoltar.FontSize = 12;

			StackLayout stackEnvio = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };

			stackEnvio.Children.Add(stackBemVindo);
			stackEnvio.Children.Add(stackDados);
			stackEnvio.Children.Add(stackCadastro);
			stackEnvio.Children.Add(btnEnviar);
			stackEnvio.Children.Add(BtnVoltar);
			stackEnvio.Children.Add(ring);


			gridContent.Children.Add(GetStackLogo(), 0, 0);
			gridContent.Children.Add(stackEnvio, 0, 1);

			// The checks run in order and stop at the first failure: blank fields, email, DDD
			// length, phone length, then matching passwords. No request is made until all of them
			// pass.
			btnEnviar.Clicked += async (sender, e) => 
			{
				if (string.IsNullOrWhiteSpace(TxtConfirmarSenha.Text)
					|| string.IsNullOrWhiteSpace(TxtDDD.Text)
					|| string.IsNullOrWhiteSpace(TxtEmail.Text)
					|| string.IsNullOrWhiteSpace(TxtNome.Text)
					|| string.IsNullOrWhiteSpace(TxtNumero.Text)
					|| string.IsNullOrWhiteSpace(TxtSenha.Text))
				{
					await DisplayAlert("Campo(s) em branco", "Você deve preencher todos os campos", "Entendi");
				}
				else
				{
					// The only email rule is that an @ appears somewhere, so "a@" passes.
					if(!TxtEmail.Text.Contains("@"))
					{
						await DisplayAlert("Email inválido", "Digite um email válido", "Entendi");
						return;
					}

					// Length counts characters: "22" and "022" pass, while "2" and "0222" are
					// rejected.
					if (TxtDDD.Text.Length < 2 || TxtDDD.Text.Length > 3)
					{
						await DisplayAlert("DDD inválido", "Digite um DDD válido. Ex: 022 ou 22", "Entendi");
						return;
					}

					// Accepts 8 or 9 characters, such as "987654321". Punctuation counts too, so
					// "98765-4321" (10) is rejected.
					if (TxtNumero.Text.Length < 8 || TxtNumero.Text.Length > 9)
					{
						await DisplayAlert("Telefone inválido", "Digite um telefone válido", "Entendi");
						return;
					}

					// Plain string comparison of the two entries; a mismatch stops before anything
					// is sent.
					if (TxtSenha.Text != TxtConfirmarSenha.Text)
					{
						await DisplayAlert("Senhas não conferem", "Verifique a senha e tente novamente", "Entendi");
						return;
					}

					// tudo certo
					ring.IsRunning = true;

					StackLayout stackEnviouCadastro = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };

					Label lblEnviando = new Label { Text = "Aguarde, enviando...", FontSize = 13, FontAttributes = FontAttributes.Italic, TextColor = Color.White, XAlign = TextAlignment.Center };
					Label lblSucesso = new Label { Text = "", FontSize = 15, TextColor = Color.White, XAlign = TextAlignment.Center };
					stackEnviouCadastro.Children.Add(lblEnviando);
					stackEnviouCadastro.Children.Add(ring);
					stackEnviouCadastro.Children.Add(lblSucesso);
					// Index 1 is stackEnvio, because the logo went in first at index 0. Removing
					// it and adding the progress stack at row 1 swaps the form for the progress
					// view.
					gridContent.Children.RemoveAt(1);
					gridContent.Children.Add(stackEnviouCadastro, 0, 1);

					// Each value is escaped with Uri.EscapeDataString. The phone is the DDD and
					// the number joined with no separator, so "22" and "987654321" are sent as
					// "22987654321".
					var url = string.Format("https://webservice.example/jsonwebservice/cadastraemail.aspx?email={0}&nome={1}&telefone={2}&senha={3}", Uri.EscapeDataString(TxtEmail.Text), Uri.EscapeDataString(TxtNome.Text), Uri.EscapeDataString(TxtDDD.Text + TxtNumero.Text), Uri.EscapeDataString(TxtSenha.Text));


					var controle = new Controle();

					string response = await controle.HttpGetString(url);

					// A blank reply counts as failure: a new, empty form replaces the screen
					// before the alert, so every field has to be typed again.
					if (string.IsNullOrWhiteSpace(response))
					{
						Content = CadastrarUsandoEmail();
						await DisplayAlert("Erro", "Algum problema aconteceu ao se cadastrar.", "Tentar novamente");
					}
					else
					{
						// Any non-blank reply counts as success and is shown word for word as the
						// message.
						ring.IsRunning = false;
						lblSucesso.Text = response;
						lblEnviando.Text = "";
						BtnVoltar.Text = "Já verifiquei. Entrar";
						stackEnviouCadastro.Children.Add(BtnVoltar);
					}

				}
			};

			ScrollView scroll = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = gridContent };
			return scroll;
		}

		/// <summary>
		/// Email login form. It fills email and password from login_email.txt when it can. Entrar
		/// asks the controller to log in, then reads IdCliente and EmailValidado on the returned
		/// client to pick an error message or finish the login.
		/// </summary>
		public Grid LogarUsandoEmail()
		{
			Grid gridContent = new Grid();
			gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


			Label lblBemVindo = new Label { Text = string.Format("Entrar usando email"), FontSize = 20, TextColor = Color.White, XAlign = TextAlignment.Center };
			StackLayout stackBemVindo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackBemVindo.Children.Add(lblBemVindo);



			Label lblLoad = new Label { Text = "Caso já tenha validado seu cadastro, insira seu email e senha.", TextColor = Color.White, XAlign = TextAlignment.Center, FontAttributes = FontAttributes.Italic, FontSize = 12 };
			StackLayout stackLoad = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackLoad.Children.Add(lblLoad);

			StackLayout layout = new StackLayout { Orientation = StackOrientation.Vertical,Padding = 10,HorizontalOptions = LayoutOptions.FillAndExpand };


			ActivityIndicator ring = new ActivityIndicator { IsRunning = false, Color = Color.FromHex("FFFF7B1E") };

			layout.Children.Add(stackBemVindo);
			layout.Children.Add(stackLoad);
			layout.Children.Add(ring);

			Entry TxtEmail = new Entry { Placeholder = "Email", BackgroundColor = Color.White, TextColor = Color.Black };
			Entry TxtSenha = new Entry { Placeholder = "Senha", BackgroundColor = Color.White, TextColor = Color.Black, IsPassword = true };
			Button btnEntrar = new Button { Text = "Entrar", BackgroundColor = Color.FromHex("FFFF7B1E"), TextColor = Color.White };
			Button btnVoltar = new Button { Text = "Voltar", BackgroundColor = Color.FromHex("FFFF7B1E"), TextColor = Color.White, HeightRequest = 30 };

			Button btnEsqueciSenha = new Button { Text = "Esqueci minha senha", BackgroundColor = Color.FromHex("FFFF7B1E"), TextColor = Color.White, HeightRequest = 30 };
			// Needs only a non-blank email. Whatever the service replies replaces the hint text in
			// lblLoad.
			btnEsqueciSenha.Clicked += async (sender, e) => 
			{
				if (string.IsNullOrWhiteSpace(TxtEmail.Text))
				{
					await DisplayAlert("Email em branco", "Verifique", "Entendi");
					return;
				}

				string content = await new Controle().HttpGetString(string.Format("https://webservice.example/jsonwebservice/esquecisenha.aspx?email={0}", Uri.EscapeDataString(TxtEmail.Text)));

				lblLoad.Text = content;
			};

			if (Device.OS == TargetPlatform.Android)
				btnVoltar.FontSize = 12;

			if (Device.OS == TargetPlatform.Android)
				btnEsqueciSenha.FontSize = 12;

			btnVoltar.Clicked += (sender, e) =>
			{
				Content = LoginScreenGrid();
			};

			try
			{
				var loadLoginEmail = DependencyService.Get<ISaveAndLoad>().LoadText("login_email.txt");
				var email = loadLoginEmail.Split(';')[0];
				var pass = loadLoginEmail.Split(';')[1];

				TxtEmail.Text = email;
				TxtSenha.Text = pass;

			}
			catch (Exception)
			{
			}

			// Both fields must be non-blank. The spinner runs only around the controller call and
			// stops before the result is checked.
			btnEntrar.Clicked += async (sender, e) =>
			{
				if (string.IsNullOrWhiteSpace(TxtEmail.Text) || string.IsNullOrWhiteSpace(TxtSenha.Text))
				{
					await DisplayAlert("Campo(s) em branco", "Verifique", "Entendi");
					return;
				}

				lblLoad.Text = "Aguarde...";
				ring.IsRunning = true;



				ClienteFacebook logado = await ControleAutenticacao.LogarUsandoEmail(TxtEmail.Text, TxtSenha.Text);

				ring.IsRunning = false;

				// A blank IdCliente is reported as an email not yet validated; the handler stops
				// here, and the form stays so the user can try again.
				if (string.IsNullOrWhiteSpace(logado.IdCliente))
				{
					lblLoad.Text = "Email ainda não validado. Verifique sua caixa de entrada do email";
					return;
				}

				// An EmailValidado of 0 is reported as a wrong user or password.
				if(logado.EmailValidado == 0)
				{
					lblLoad.Text = "Usuário ou senha incorreto";
					return;
				}


				// Only after both checks pass does the controller complete the login and the page
				// move on through MoverParaPagina.
				await ControleAutenticacao.CompletaLoginEmail(logado);

				lblBemVindo.Text = string.Format ("Bem vindo, {0}!", Aplicativo.ClienteFb.Nome);
				lblLoad.Text = "Aguarde alguns instantes...";

				Content = ContentBoasVindas();

				await ControleAutenticacao.MoverParaPagina();




			};




			gridContent.Children.Add(GetStackLogo(), 0, 0);
			layout.Children.Add(TxtEmail);
			layout.Children.Add(TxtSenha);
			layout.Children.Add(btnEntrar);
			layout.Children.Add(btnVoltar);
			layout.Children.Add(btnEsqueciSenha);

			gridContent.Children.Add(layout, 0, 1);


			return gridContent;
		}

		/// <summary>
		/// Loading screen with its spinner already running. It is shown while a stored registration
		/// is checked and during the Facebook callback.
		/// </summary>
		public Grid ContentLoadInfo()
		{
			Grid layout = new Grid();
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });



			Label lblLoad = new Label { Text = "Aguarde enquanto carregamos seus dados...", TextColor = Color.White, FontAttributes = FontAttributes.Italic, FontSize = 12, XAlign = TextAlignment.Center };


			ActivityIndicator ring = new ActivityIndicator { IsRunning = true, Color = Color.FromHex("FFFF7B1E"), };


			StackLayout content = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10, HorizontalOptions = LayoutOptions.Center };


			content.Children.Add(ring);
			content.Children.Add(lblLoad);


			layout.Children.Add(GetStackLogo(), 0, 0);
			layout.Children.Add(content, 0, 1);


			return layout;
		}

		/// <summary>
		/// Shown by Reconect during its fixed 5-second wait, which is the retry its text announces.
		/// </summary>
		public Grid ContentSemConexao()
		{
			Grid layout = new Grid();
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });



			Label lblLoad = new Label { Text = "Sem conexão. Tentaremos novamente em 5 segundos. Aguarde...", TextColor = Color.White, FontAttributes = FontAttributes.Italic, FontSize = 12, XAlign = TextAlignment.Center };
			Label lblIcon = new Label { Text = ":(", TextColor = Color.White, FontSize = 24, XAlign = TextAlignment.Center, VerticalOptions = LayoutOptions.CenterAndExpand };


			StackLayout content = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10, HorizontalOptions = LayoutOptions.Center };


			content.Children.Add(lblIcon);
			content.Children.Add(lblLoad);


			layout.Children.Add(GetStackLogo(), 0, 0);
			layout.Children.Add(content, 0, 1);


			return layout;
		}

		/// <summary>
		/// Welcome card built from Aplicativo.ClienteFb's name and picture, so that object must be
		/// filled before this method runs.
		/// </summary>
		public Grid ContentBoasVindas()
		{
			Grid layout = new Grid();
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });



			Label lblBemVindo = new Label { Text = string.Format("Bem vindo, {0}!", Aplicativo.ClienteFb.Nome), FontSize = 20, TextColor = Color.White, XAlign = TextAlignment.Center };
			// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order: 64
			// on the first two and 80 on Windows Phone.
			var lado = Device.OnPlatform<int>(64, 64, 80);
			ImageCircle image = new ImageCircle { Source = Aplicativo.ClienteFb.ProfilePicture, WidthRequest = lado, HeightRequest = lado, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Center };
			StackLayout stackBemVindo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackBemVindo.Children.Add(lblBemVindo);
			stackBemVindo.Children.Add(image);



			Label lblLoad = new Label { Text = "Só mais alguns instantes...", TextColor = Color.White, XAlign = TextAlignment.Center, FontAttributes = FontAttributes.Italic, FontSize = 12 };
			ActivityIndicator ring = new ActivityIndicator { IsRunning = true, Color = Color.FromHex("FFFF7B1E"), };


			StackLayout content = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			content.Children.Add(ring);
			content.Children.Add(lblLoad);


			StackLayout stackEnvio = new StackLayout { Orientation = StackOrientation.Vertical };

			stackEnvio.Children.Add(stackBemVindo);
			stackEnvio.Children.Add(content);


			layout.Children.Add(GetStackLogo(), 0, 0);
			layout.Children.Add(stackEnvio, 0, 1);


			return layout;
		}

		/// <summary>
		/// Completes a Facebook registration that has no phone. The email entry appears only when
		/// ClienteFb.Email is blank. Enviar stores the phone (and the email, if asked) in
		/// Aplicativo.ClienteFb, sends the whole profile to the completion service and reads a
		/// VerificaCadastro from the JSON reply.
		/// </summary>
		public Grid SolicitaTelefoneCompletaCadastroGrid()
		{
			Grid layout = new Grid();
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });



			Label lblNome = new Label { Text = string.Format("Bem vindo, {0}!", Aplicativo.ClienteFb.Nome), FontSize = 20, TextColor = Color.White, XAlign = TextAlignment.Center };
			var lado = Device.OnPlatform<int>(64, 64, 80);
			ImageCircle image = new ImageCircle { Source = Aplicativo.ClienteFb.ProfilePicture, WidthRequest = lado, HeightRequest = lado, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Center };
			StackLayout stackBemVindo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackBemVindo.Children.Add(lblNome);
			stackBemVindo.Children.Add(image);



			Label lblLoad = new Label { Text = "Seu número não será publicado.", TextColor = Color.White, XAlign = TextAlignment.Center, FontAttributes = FontAttributes.Italic, FontSize = 12 };

			Label lblInfo = new Label { Text = "Adicione seu celular para continuar", TextColor = Color.White, XAlign = TextAlignment.Center, FontSize = 15 };

			StackLayout stackInfo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			stackInfo.Children.Add(lblInfo);
			stackInfo.Children.Add(lblLoad);

			Entry TxtDDD = new Entry { Placeholder = "DDD", WidthRequest = 55, BackgroundColor = Color.White, TextColor = Color.Black, Keyboard = Keyboard.Numeric };
			Entry TxtNumero = new Entry { Placeholder = "Número", BackgroundColor = Color.White, TextColor = Color.Black, Keyboard = Keyboard.Telephone, HorizontalOptions = LayoutOptions.FillAndExpand };

			StackLayout stackTelefone = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 10), HorizontalOptions = LayoutOptions.FillAndExpand };

			Button btnEnviar = new Button { Text = "Enviar", BackgroundColor = Color.FromHex("FFFF7B1E"), TextColor = Color.White, WidthRequest = 100 };

			ActivityIndicator ring = new ActivityIndicator
			{
				IsRunning = false,
				Color = Color.FromHex("FFFF7B1E")
			};

			stackTelefone.Children.Add(TxtDDD);
			stackTelefone.Children.Add(TxtNumero);

			// Child order matters: 0 is the welcome card, 1 the info text and 2 the phone row,
			// which the success path removes by index.
			StackLayout content = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 10 };
			content.Children.Add(stackBemVindo);
			content.Children.Add(stackInfo);
			content.Children.Add(stackTelefone);
			
			Label lblEmailInfo = new Label { Text = "Adicione seu email", TextColor = Color.White, XAlign = TextAlignment.Center, FontSize = 15 };

			Entry TxtEmail = new Entry { Placeholder = "seunome@dominio.com", BackgroundColor = Color.White, TextColor = Color.Black };
			
		
			// Decided once, when the form is built; the Enviar handler tests the current
			// ClienteFb.Email again.
			if (string.IsNullOrWhiteSpace(Aplicativo.ClienteFb.Email))
			{
				StackLayout stackEmail = new StackLayout { Orientation = StackOrientation.Vertical };
				stackEmail.Children.Add(lblEmailInfo);
				stackEmail.Children.Add(TxtEmail);
				content.Children.Add(stackEmail);
			}

			content.Children.Add(btnEnviar);
			content.Children.Add(ring);


			layout.Children.Add(GetStackLogo(), 0, 0);
			layout.Children.Add(content, 0, 1);




			btnEnviar.Clicked += async (sender, e) =>
			{
				// A valid email is written to the shared client at once, so a retry after a phone
				// error skips this branch.
				if (string.IsNullOrWhiteSpace(Aplicativo.ClienteFb.Email))
				{
					if (string.IsNullOrWhiteSpace(TxtEmail.Text) || !TxtEmail.Text.Contains("@"))
					{
						await DisplayAlert("Email inválido", "Verifique e tente novamente", "Entendi");
						return;
					}
					else
					{
						Aplicativo.ClienteFb.Email = TxtEmail.Text;
					}
				}

				// The phone only has to be non-blank here; no length limits are checked, unlike in
				// the email sign-up form.
				if (string.IsNullOrWhiteSpace(TxtDDD.Text) || string.IsNullOrWhiteSpace(TxtNumero.Text))
				{
					await DisplayAlert("Telefone inválido", "Verifique e tente novamente", "Entendi");
					return;
				}

				lblLoad.Text = "Aguarde...";
				ring.IsRunning = true;

				Aplicativo.ClienteFb.Telefone = TxtDDD.Text + TxtNumero.Text;

				var controle = new Controle();
				// The graph JSON is not URL-escaped. Its double quotes become single quotes and &
				// becomes $, so {"a":"b&c"} is sent as {'a':'b$c'} and holds no & to split the
				// query. Null Nome or Sobrenome is sent as empty.
				string response = await controle.HttpGetString(string.Format("https://webservice.example/jsonwebservice/completa_cadastro_facebook.php?nome={0}&sobrenome={1}&email={2}&telefone={3}&graph={4}&facebook={5}",
				Uri.EscapeDataString(Aplicativo.ClienteFb.Nome ?? ""),
				Uri.EscapeDataString(Aplicativo.ClienteFb.Sobrenome ?? ""),
				Uri.EscapeDataString(Aplicativo.ClienteFb.Email),
				Uri.EscapeDataString(Aplicativo.ClienteFb.Telefone),
				Aplicativo.ClienteFb.GraphJson.Replace("\"", "'").Replace("&", "$"),
				Aplicativo.ClienteFb.Id
			));

				// A blank reply stops the spinner and shows an alert; the form stays so the user
				// can send again.
				if (string.IsNullOrWhiteSpace(response))
				{
					ring.IsRunning = false;
					await DisplayAlert("Erro", "Algum problema aconteceu ao se cadastrar.", "Tentar novamente");
					return;
				}

				// StatusCadastro is shown whether or not CadastroOk is true; when it is false, the
				// form stays up with that text.
				VerificaCadastro verificacao = Newtonsoft.Json.JsonConvert.DeserializeObject<VerificaCadastro>(response);
				ring.IsRunning = false;
				lblLoad.Text = verificacao.StatusCadastro;

				if (verificacao.CadastroOk)
				{
					content.Children.RemoveAt(2);
					content.Children.Add(new Label { Text = "Tudo pronto!", TextColor = Color.White, XAlign = TextAlignment.Center, FontSize = 15 });

					// Keeps "Tudo pronto!" on screen for one second before returning to the root
					// page.
					await Task.Delay(1000);

					await View.NavegacaoPage.NavegacaoAtual.PopToRootAsync();
				}
					



			};


			return layout;
		}
		/// <summary>
		/// Static, so it is shared by every LoginPage: while one Reconect is waiting, a call from
		/// any instance returns at once.
		/// </summary>
		static bool IsReconecting;

		void BtnFacebook_Clicked(object sender, EventArgs e)
		{
			// The push is not awaited. The modal is closed in ControleAutenticacao_OnLogFacebook
			// when OnLogFacebook fires.
			View.NavegacaoPage.NavegacaoAtual.Navigation.PushModalAsync(new LoginFacebookPage(ControleAutenticacao));
		}

		/// <summary>
		/// Shows the no-connection screen, waits 5 seconds, then runs OnAppearing again to retry
		/// the stored login. OnAppearing is async void and returns at its first await, so the flag
		/// clears before that retry finishes, and a new Reconect call can start during it.
		/// </summary>
		public async void Reconect()
		{
			if (IsReconecting)
				return;

			IsReconecting = true;
			Content = ContentSemConexao();
			await Task.Delay(5000);
			this.OnAppearing();

			IsReconecting = false;

		}

		/// <summary>
		/// Runs each time the page appears, so coming back to it repeats the stored login. Without
		/// a registration it shows the choice screen; otherwise TipoCadastro chooses the Facebook
		/// or email path. Both paths wait for the menu data and end in MoverParaPagina.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (ControleAutenticacao.JaTemCadastro)
			{
				Content = ContentLoadInfo();

				if (ControleAutenticacao.TipoCadastro == FormaCadastros.Facebook)
				{
					// On false the choice screen is shown and the stored registration is left as
					// it is.
					bool tentouLogar = await ControleAutenticacao.AutenticaComFacebook();

					if (!tentouLogar)
					{
						Content = LoginScreenGrid();
						return;
					}
					Content = ContentBoasVindas();

					// Checked by ClienteFb.Id. A registration the server does not confirm is
					// logged out, and the choice screen is shown.
					VerificaCadastro verificacao = await ControleAutenticacao.VerificarCadastroFacebook(Aplicativo.ClienteFb.Id);

					if (verificacao.CadastroOk)
					{

						Aplicativo.ClienteFb.EstaLogado = true;
						// EstaAberto is only known once the restaurant has downloaded
						while (Restaurante.InfoGetCardapio.Status != 1)
							await Task.Delay(200);
						// The closed alert comes before moving on; its text says the menu can
						// still be browsed but no orders can be placed.
						if(!Aplicativo.Restaurante.EstaAberto && Aplicativo.ClienteFb.EstaLogado)
						{
							await DisplayAlert("Desculpe, estamos fechados", string.Format("{0}. Você pode ver nosso cardápio e promoções, mas não poderá fazer pedidos.", Aplicativo.Restaurante.DescricaoFuncionamento), "Ok. Entendi.");
						}
						await ControleAutenticacao.MoverParaPagina();
					}
					else
					{
						ControleAutenticacao.Logout();
						Content = LoginScreenGrid();
					}
				}
				else if (ControleAutenticacao.TipoCadastro == FormaCadastros.Email) {

					await ControleAutenticacao.LogarUsandoEmail();

					// Same polling every 200 ms until Status equals 1, with no time limit. Here
					// the closed alert also depends on ClienteFb.EstaLogado, which this branch
					// does not set itself.
					while (Restaurante.InfoGetCardapio.Status != 1)
						await Task.Delay(200);
					if (!Aplicativo.Restaurante.EstaAberto && Aplicativo.ClienteFb.EstaLogado)
					{
						await DisplayAlert("Desculpe, estamos fechados", string.Format("{0}. Você pode ver nosso cardápio e promoções, mas não poderá fazer pedidos.", Aplicativo.Restaurante.DescricaoFuncionamento), "Ok. Entendi.");
					}
					
					await ControleAutenticacao.MoverParaPagina();
				}
			}
			else {
				Content = LoginScreenGrid();
			}

		}

	}

}
