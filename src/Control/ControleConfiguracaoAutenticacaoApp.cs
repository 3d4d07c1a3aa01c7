/*
 * Keeps the app's login configuration (client id, login mode, email credentials, push flag) in a
 * JSON file read and written through the ISaveAndLoad dependency service, and runs the sign-in
 * flows that fill it. The parameterless constructor loads that file into ConfigApp. The login
 * methods query web endpoints or the Facebook Graph, copy the results into ConfigApp and the
 * shared Aplicativo.ClienteFb, register for push, and then persist ConfigApp. For email login,
 * LogarUsandoEmail(email, senha) stores the credentials and returns the client, and
 * CompletaLoginEmail must follow it to mark the client logged in and save. Facebook tokens reach
 * listeners through OnLogFacebook, and Logout blanks the file and both in-memory copies.
 */
using Newtonsoft.Json;
using LanbeVik.Model;
using LanbeVik.View;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LanbeVik.Control
{
	/// <summary>
	/// How the stored account signs in; TipoCadastro maps ConfigApp.LoginFacebook true to Facebook
	/// and false to Email.
	/// </summary>
	public enum FormaCadastros { Email = 0, Facebook = 1 }

	public class ControleConfiguracaoAutenticacaoApp
	{
		/// <summary>
		/// Current configuration; every property and login method reads or writes it, and
		/// SalvaInformacoes writes all of it to pathConfig.
		/// </summary>
		private ConfiguracaoApp ConfigApp;
		String pathConfig = "configapp.json";

		/// <summary>
		/// Loads the configuration from disk; when the file is blank or reading it throws,
		/// ConfigApp becomes a fresh ConfiguracaoApp.
		/// </summary>
		public ControleConfiguracaoAutenticacaoApp() {
			CarregaInformacoes();
		}

		/// <summary>
		/// True once a non-blank client id is stored, as after VerificarCadastroFacebook or
		/// CompletaLoginEmail.
		/// </summary>
		public bool JaTemCadastro {
			get {
				if (String.IsNullOrWhiteSpace(ConfigApp.IdCliente))
					return false;
				
				return true;
			}
		}

		public FormaCadastros TipoCadastro {
			get {
				if (ConfigApp.LoginFacebook)
					return FormaCadastros.Facebook;
				
				return FormaCadastros.Email;
			}
		}

		public event EventHandler<AutenticouFacebookEventArgs> OnLogFacebook;

		/// <summary>
		/// Uses the given configuration as is, without reading pathConfig.
		/// </summary>
		public ControleConfiguracaoAutenticacaoApp(ConfiguracaoApp config) {
			this.ConfigApp = config;
		}

		/// <summary>
		/// Returns true only when non-blank text was read and deserialized; blank text or any
		/// exception leaves a default ConfiguracaoApp and returns false.
		/// </summary>
		private bool CarregaInformacoes() {
			String configApp = "";
			try {
				configApp = DependencyService.Get<ISaveAndLoad>().LoadText(pathConfig);
				if (String.IsNullOrWhiteSpace(configApp)) {
					ConfigApp = new ConfiguracaoApp();
					return false;
				}

				ConfigApp = JsonConvert.DeserializeObject<ConfiguracaoApp>(configApp);

				return true;
			} catch (Exception ex) {
				ConfigApp = new ConfiguracaoApp();
			}

			return false;
		}

		/// <summary>
		/// Writes the whole ConfigApp over pathConfig; an exception is swallowed and shows only as
		/// a false result.
		/// </summary>
		private bool SalvaInformacoes() {
			try {

				DependencyService.Get<ISaveAndLoad>().SaveText(pathConfig, JsonConvert.SerializeObject(ConfigApp));

				return true;
			} catch (Exception ex) {
				
			}

			return false;
		}

		/// <summary>
		/// Asks the server whether this Facebook id has an account, repeating the request until a
		/// non-blank reply arrives. It then stores the returned client id in ClienteFb, in
		/// id_cliente.txt and in ConfigApp, with Facebook as the login mode.
		/// </summary>
		public async Task<VerificaCadastro> VerificarCadastroFacebook(String idFacebook) {
			string verifica = null;

			while (String.IsNullOrWhiteSpace(verifica)) {
				Controle con = new Controle();
				verifica = await con.HttpGetString(String.Format("https://pedidos.example/jsonwebservice/verificacadastrofacebook.aspx?restaurante={0}&facebook={1}", 1, idFacebook));
			}

			VerificaCadastro vef = JsonConvert.DeserializeObject<VerificaCadastro>(verifica);

			Aplicativo.ClienteFb.IdCliente = vef.IdCliente;
			DependencyService.Get<ISaveAndLoad>().SaveText("id_cliente.txt", Aplicativo.ClienteFb.IdCliente);
            ConfigApp.IdCliente = vef.IdCliente;
			ConfigApp.LoginFacebook = true;

			//Registrando PUSH
			bool registrou = await RegistrarPush();
			ConfigApp.RecebeNotificacoes = registrou;

            // An email already taken from the Graph profile is kept; the server's email is used
            // only when it is blank.
            if (String.IsNullOrWhiteSpace(Aplicativo.ClienteFb.Email))
                Aplicativo.ClienteFb.Email = vef.Email;

			// Saved after push registration so that RecebeNotificacoes is persisted together with
			// the new client id.
			SalvaInformacoes();

			return vef;
		}


		/// <summary>
		/// Asks the platform push service to register. Only if that succeeds is the
		/// ConfigApp.IdCliente current at call time sent to the server, repeated until the reply is
		/// non-blank. The result reports the local registration, not the server reply.
		/// </summary>
		private async Task<bool> RegistrarPush() {
			IPushNotification push = DependencyService.Get<IPushNotification>();
			bool registrou = push.Registrar();

			string registraPush = "";
			while (String.IsNullOrWhiteSpace(registraPush) && registrou) {
				registraPush = await new Controle().HttpGetString(string.Format("https://pedidos.example/jsonwebservice/registraPush.aspx?cliente={0}", ConfigApp.IdCliente));
			}
			return registrou;
		}

		/// <summary>
		/// Email and password are escaped so reserved characters survive the query string; this
		/// loop repeats only on a null reply, not on blank text.
		/// </summary>
		public async Task<ClienteFacebook> LogarUsandoEmail(String email, String senha) {
			string url = string.Format("https://pedidos.example/jsonwebservice/logarusandoemail.aspx?email={0}&senha={1}", Uri.EscapeDataString(email ?? ""), Uri.EscapeDataString(senha ?? ""));

			string retorno = null;
			while (retorno == null) {
				Controle con = new Controle();
				retorno = await con.HttpGetString(url);
			}


            // The credentials are kept in memory only; CompletaLoginEmail is what persists them.
            ConfigApp.Email = email;
            ConfigApp.Senha = senha;
			ConfigApp.LoginFacebook = false;

			return JsonConvert.DeserializeObject<ClienteFacebook>(retorno);
		}

		public async Task CompletaLoginEmail(ClienteFacebook cliente) {
			Aplicativo.ClienteFb = cliente;
            Aplicativo.ClienteFb.EstaLogado = true;

			//Registrando PUSH
			bool registrou = await RegistrarPush();
			ConfigApp.RecebeNotificacoes = registrou;
            ConfigApp.IdCliente = cliente.IdCliente;
			SalvaInformacoes();
			// Also writes the credentials as email;senha to login_email.txt, separately from the
			// JSON config.
			DependencyService.Get<ISaveAndLoad>().SaveText("login_email.txt", ConfigApp.Email + ";" + ConfigApp.Senha);
		}

        /// <summary>
        /// Replays an email login from the credentials held in ConfigApp, running both steps in
        /// order.
        /// </summary>
        public async Task LogarUsandoEmail()
        {
            ClienteFacebook cliente = await LogarUsandoEmail(ConfigApp.Email, ConfigApp.Senha);
            await CompletaLoginEmail(cliente);
        }

		/// <summary>
		/// Polls the pending-order endpoint until the reply is non-blank and stores the result in
		/// Aplicativo.PedidoPendente. It then pops the current page and, if an order is pending,
		/// pushes AguardaPedidoPage in its place.
		/// </summary>
		public async Task MoverParaPagina() {
			string url = String.Format("https://pedidos.example/jsonwebservice/verificapedidopendente.aspx?cliente={0}&mobileos={1}&appv={2}", ConfigApp.IdCliente, Aplicativo.MobileOS, Aplicativo.AppVersion);
			string pedido = await new Controle().HttpGetString(url);

			while (String.IsNullOrWhiteSpace(pedido)) {
				pedido = await new Controle().HttpGetString(url);
			}
			Aplicativo.PedidoPendente = JsonConvert.DeserializeObject<PedidoPendente>(pedido);

			if (Aplicativo.PedidoPendente.Pendente) {
				await NavegacaoPage.NavegacaoAtual.PopAsync();
				await NavegacaoPage.NavegacaoAtual.PushAsync(new AguardaPedidoPage());
			} else
				await NavegacaoPage.NavegacaoAtual.PopAsync();
		}

		/// <summary>
		/// Copies Graph profile fields and the raw JSON into the shared ClienteFb and logs an
		/// analytics event. It then sets each of the three permission flags from its entry: a
		/// permission absent from the list leaves its flag unchanged, and any status other than
		/// granted sets it false.
		/// </summary>
		private void SetFacebookCliente(GraphFacebook gfb, string jsonPerfil) {
			Aplicativo.ClienteFb.Nome = gfb.first_name;
			Aplicativo.ClienteFb.Sobrenome = gfb.last_name;
			Aplicativo.ClienteFb.Email = gfb.email;
			Aplicativo.ClienteFb.IsFacebookUser = true;
			Aplicativo.ClienteFb.GraphJson = jsonPerfil;
			Aplicativo.ClienteFb.ProfilePicture = gfb.picture.data.url;
			Aplicativo.ClienteFb.Id = gfb.id;

			GASConnect.Track_App_Event("Logado", String.Format("{0} {1} - {2}", Aplicativo.ClienteFb.Nome, Aplicativo.ClienteFb.Sobrenome, Aplicativo.ClienteFb.Email));

			foreach (var item in gfb.permissions.data) {
				if (string.Compare("email", item.permission) == 0) {
					if (string.Compare("granted", item.status) == 0)
						Aplicativo.ClienteFb.PermissaoEmail = true;
					else
						Aplicativo.ClienteFb.PermissaoEmail = false;
				} else if (string.Compare("user_friends", item.permission) == 0) {
					if (string.Compare("granted", item.status) == 0)
						Aplicativo.ClienteFb.PermissaoAmigos = true;
					else
						Aplicativo.ClienteFb.PermissaoAmigos = false;
				} else if (string.Compare("public_profile", item.permission) == 0) {
					if (string.Compare("granted", item.status) == 0)
						Aplicativo.ClienteFb.PermissaoPerfil = true;
					else
						Aplicativo.ClienteFb.PermissaoPerfil = false;
				}
			}
		}

		/// <summary>
		/// Fetches the profile from the Facebook Graph with the token and returns the Facebook id,
		/// or an empty string if any step throws.
		/// </summary>
		public async Task<String> CadastraComFacebook(string token) {
			string url = "https://graph.facebook.com/me?fields=picture.type(large),email,first_name,last_name,cover,permissions&access_token=" + token;

			try {
				string json = await new Controle().HttpGetString(url);

				while (string.IsNullOrWhiteSpace(json)) {
					json = await new Controle().HttpGetString(url);
				}

				GraphFacebook gfb = Newtonsoft.Json.JsonConvert.DeserializeObject<GraphFacebook>(json);
				SetFacebookCliente(gfb, json);

				return Aplicativo.ClienteFb.Id;
			} catch (Exception ex) {
				return "";
			}
		}

		/// <summary>
		/// Gets the Graph profile through the server by the stored client id instead of a local
		/// token; returns true once it is applied and false if anything throws.
		/// </summary>
		public async Task<bool> AutenticaComFacebook() {
			string url = string.Format("https://pedidos.example/jsonwebservice/GetFacebookGraphWithToken.aspx?cliente={0}&restaurante=1", ConfigApp.IdCliente);

			try {
				string json = await new Controle().HttpGetString(url);

				while ( string.IsNullOrWhiteSpace(json))
				{
					json = await new Controle().HttpGetString(url);
				}

				GraphFacebook gfb = Newtonsoft.Json.JsonConvert.DeserializeObject<GraphFacebook>(json);

				SetFacebookCliente(gfb, json);
				return true;
			} catch (Exception ex) {
				return false;
			}
		}

		public async Task<bool> AtualizaTokenFacebook(DateTime dataExpiracaoToken, String token) {
			try {
				// In a custom format the / and : are the current culture's separators, so the
				// culture decides the exact text sent.
				string dataExp = dataExpiracaoToken.ToString("dd/MM/yyyy HH:mm:ss");

				string url = String.Format("https://pedidos.example/jsonwebservice/UpdateFacebookToken.aspx?cliente={0}&restaurante=1&token={1}&dataexp={2}", ConfigApp.IdCliente, token, dataExp);

				string retorno = null;
				// Any non-blank reply counts as success; its content is not checked.
				while (String.IsNullOrWhiteSpace(retorno)) {
					retorno = await new Controle().HttpGetString(url);
				}

				return true;
			} catch (Exception ex) {
				return false;
			}
		}


		/// <summary>
		/// Raises OnLogFacebook with the token and both forms of the expiry; does nothing when no
		/// handler is attached.
		/// </summary>
		public void LogouComFacebookAuth(string token, int expire, DateTime dataExpire) {
			if (OnLogFacebook != null) {

				OnLogFacebook(this, new AutenticouFacebookEventArgs {
					Token = token,
					ExpireInSec = expire,
					DataExpiracao = dataExpire
				});
			}
		}

		/// <summary>
		/// Blanks the config file instead of deleting it, so a later CarregaInformacoes reads empty
		/// text and starts from defaults. id_cliente.txt and login_email.txt are left as they are.
		/// </summary>
		public void Logout() {
			DependencyService.Get<ISaveAndLoad>().SaveText(pathConfig, "");
            Aplicativo.ClienteFb = new ClienteFacebook();
            Aplicativo.ClienteFb.EstaLogado = false;
			ConfigApp = new ConfiguracaoApp();
            ConfigApp.IdCliente = "";
		}
	}
}
