/*
 * Groups items under a key for grouped list views and supplies a header cell that displays that
 * key. Grouping copies the given items at construction. HeaderDataTemplate binds its label to the
 * Key property and shows it beside an icon on an orange bar.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace LanbeVik
{
	public class Grouping<K, T> : ObservableCollection<T>
	{
		public K Key { get; private set; }

		public Grouping (K key, IEnumerable<T> items) {
			Key = key;
			// Adds to the inner Items list, so filling the group raises no CollectionChanged
			// events.
			foreach (var item in items)
				this.Items.Add (item);
		}
	}

	public class HeaderDataTemplate : ViewCell {
		public HeaderDataTemplate() {
			Height = 25;

			Label lblTitulo = new Label {
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				FontSize = 15,
				XAlign = TextAlignment.Center
			};

			lblTitulo.SetBinding (Label.TextProperty, "Key");

			TwinTechs.Controls.FastImage imgIcone = new TwinTechs.Controls.FastImage() {
				WidthRequest = 32,
				HeightRequest = 32
			};

			// iOS loads the icon from a bundled file; other platforms load it from the URL through
			// FastImage.
			if (Device.OS == TargetPlatform.iOS)
				imgIcone.Source = ImageSource.FromFile ("japa.png");
			else
				imgIcone.ImageUrl = "http://pedidos.example/produtos_imagem/japa.png";


			StackLayout st = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromHex("FFFF7B1E"),
				HeightRequest = 30,
				Orientation = StackOrientation.Horizontal
			};

			st.Children.Add (imgIcone);
			st.Children.Add (lblTitulo);

			View = st;

		}
	}
}
