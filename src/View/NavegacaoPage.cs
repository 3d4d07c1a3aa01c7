using System.Threading.Tasks;
using Xamarin.Forms;

namespace LanbeVik.View
{
	/// <summary>
	/// A navegação do app: começa no menu (MasterPage) e mostra o login a quem já tem cadastro
	/// </summary>
	public class NavegacaoPage : NavigationPage
	{
		static NavegacaoPage _navegacaoAtual;

		public static NavegacaoPage NavegacaoAtual
		{
			get
			{
				if (_navegacaoAtual == null)
				{
					// App.Instance monta o MasterPage com o controle de autenticação do app
					var app = App.Instance;
					var controleApp = MasterPage._instance.ControleAutenticacao;
					_navegacaoAtual = new NavegacaoPage(MasterPage._instance);

					if (controleApp.JaTemCadastro)
						_navegacaoAtual.PushAsync(new LoginPage(controleApp));
				}
				return _navegacaoAtual;
			}
		}

		NavegacaoPage(Page raiz) : base(raiz)
		{
			BarBackgroundColor = Color.FromHex("FF00762B");
			BarTextColor = Color.White;
		}

		public async Task MoverParaLoginPage()
		{
			await PushAsync(new LoginPage(MasterPage._instance.ControleAutenticacao));
		}

		public async Task MoverParaMasterPage()
		{
			while (Navigation.ModalStack.Count > 0)
				await Navigation.PopModalAsync();

			await PopToRootAsync();
		}
	}
}
