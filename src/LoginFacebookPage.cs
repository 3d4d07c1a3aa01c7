/*
 * A page titled for Facebook login that only stores the authentication controller it receives; it
 * sets no content.
 */
using Xamarin.Forms;
using LanbeVik.Control;

namespace LanbeVik
{
	public class LoginFacebookPage : ContentPage
	{
		public ControleConfiguracaoAutenticacaoApp ControleAutenticacao;

		public LoginFacebookPage (ControleConfiguracaoAutenticacaoApp controleAutenticacao) {
			Title = "Login Facebook";
			ControleAutenticacao = controleAutenticacao;
		}
	}
}
