/*
 * Builds a fixed "about" screen entirely in code: a vertical stack holding a logo row, an intro
 * label, a credits label and a row of three platform icons. The constructor assembles the whole
 * layout once and calls GetStackLogo to build the logo row. Each time the page is shown,
 * OnAppearing reports a view event to Insights.
 */
using System.Collections.Generic;
using Xamarin;
using Xamarin.Forms;

namespace LanbeVik
{
    public class AboutPage : ContentPage
    {
        public AboutPage ()
        {
            BackgroundColor = Color.FromHex ("FF00762B");
            Title = "Sobre";

            // CenterAndExpand lets the intro claim the spare vertical space in the outer stack and
            // centre itself within it.
            var txtIntro = new Label {
                Text = "Fundado em 2002 em Rio das Ostras, o RenvoTor tem como objetivo levar qualidade para seus clientes, agora também com o delivery de comida japonesa. \nFaça o seu pedido pelo nosso aplicativo, você também pode cadastrar nosso número de WhatsApp e receber nossas promoções.",
                XAlign = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontSize = 14
            };

            var txtDevBy = new Label {
                Text = "Desenvolvido e publicado por: Carlos Moreira (carlos.moreira@mail.example)",
                FontAttributes = FontAttributes.Italic,
                TextColor = Color.White,
                FontSize = 14,
                XAlign = TextAlignment.Center
            };

            // The horizontal row of platform icons is centred, with 10 units of padding on every
            // side.
            var slDownloadAppFor = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // The image source is a remote URL fetched at runtime, and the 32x32 request keeps the
            // three icons the same size whatever the downloaded image measures.
            var imgiOS = new Image {
                Source = "http://imagens.example/aplicativos_imagem/ios.png",
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var imgWindows = new Image {
                Source = "http://imagens.example/aplicativos_imagem/windows.png",
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var imgAndroid = new Image {
                Source = "http://imagens.example/aplicativos_imagem/android.png",
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // The order of these Add calls sets the left-to-right order of the icons.
            slDownloadAppFor.Children.Add(imgiOS);
            slDownloadAppFor.Children.Add(imgWindows);
            slDownloadAppFor.Children.Add(imgAndroid);

            var stackGeral = new StackLayout () {
                Orientation = StackOrientation.Vertical,
            };
			// Children stack top to bottom in the order they are added, so the logo row always
			// comes first.
			stackGeral.Children.Add (GetStackLogo ());
            stackGeral.Children.Add (txtIntro);
            stackGeral.Children.Add (txtDevBy);
            stackGeral.Children.Add (slDownloadAppFor);

            Content = stackGeral;
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            // This runs on every appearance of the page, not only the first, so a repeat visit
            // records another event.
            Insights.Track ("Vizualisou 'Sobre Page'", new Dictionary<string, string> {
                { "View", "Sim" }
            });
        }

        /// <summary>
        /// Builds a new horizontal row on each call, so the returned views are never shared between
        /// parents.
        /// </summary>
        public StackLayout GetStackLogo(){
            var imgLogo = new Image {
                Source = "logo.png",
                HeightRequest = 32,
                WidthRequest = 32
            };
            var lblRenvoTor = new Label {
                Text = "RenvoTor",
                TextColor = Color.White,
                FontSize = 18,
                YAlign = TextAlignment.Center,
            };
            var lblTordaDex = new Label {
                Text = "TordaDex",
                TextColor = Color.FromHex("FFFF7B1E"),
                FontSize = 18,
                YAlign = TextAlignment.Center,
            };

            // The 10-unit bottom padding separates the logo row from the intro text below it.
            var slLogo = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0, 0, 10)
            };

            // On Android the row shows only the two labels; on other platforms the image comes
            // before them.
            if (Device.OS != TargetPlatform.Android) {
                slLogo.Children.Add(imgLogo);
            }

            // The two labels sit side by side in different colours.
            slLogo.Children.Add(lblRenvoTor);
            slLogo.Children.Add(lblTordaDex);

            return slLogo;
        }
    }
}
