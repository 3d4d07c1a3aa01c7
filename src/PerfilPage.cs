/*
 * Shows the profile held in Aplicativo.ClienteFb as a vertical stack: a round 64x64 picture, then
 * centered white labels for name, email and phone. Every value is read once in the constructor and
 * assigned directly, not bound, so later changes to ClienteFb do not reach an open page.
 */
using Xamarin.Forms;

namespace LanbeVik
{
	public class PerfilPage:ContentPage
	{
		public PerfilPage()
		{
            this.Title = "Perfil";
            BackgroundColor = Color.FromHex("FF00762B");

            var imgFb = new ImageCircle
            {
                Source = Aplicativo.ClienteFb.ProfilePicture,
                WidthRequest = 64,
                HeightRequest = 64,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            var lblNome = new Label
            {
                Text = $"{Aplicativo.ClienteFb.Nome} {Aplicativo.ClienteFb.Sobrenome}",
                TextColor = Color.White,
                XAlign = TextAlignment.Center
            };
            var lblEmail = new Label
            {
                Text = $"{Aplicativo.ClienteFb.Email}",
                TextColor = Color.White,
                XAlign = TextAlignment.Center
            };
            var lblCelular = new Label
            {
                Text = $"{Aplicativo.ClienteFb.Telefone}",
                TextColor = Color.White,
                XAlign = TextAlignment.Center
            };
            var stackPerfil = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            // Children are added in display order, top to bottom.
            stackPerfil.Children.Add(imgFb);
            stackPerfil.Children.Add(lblNome);
            stackPerfil.Children.Add(lblEmail);
            stackPerfil.Children.Add(lblCelular);
            this.Content = stackPerfil;

        }
	}
}
