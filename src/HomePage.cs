/*
 * Declares a data holder for a restaurant's opening status, and a tabbed home page with menu,
 * promotion and cart tabs that each receive the master page.
 */
using Xamarin.Forms;
using LanbeVik;
using LanbeVik.Control.Dados;

namespace LanbeVik {
	public class RestauranteFuncionamento {
		public bool EstaAberto { get; set; }
		public string DescricaoFuncionamento { get; set; }
		public string Hora { get; set; }
		public bool AtualizacaoNecessaria { get; set; }
	}

	public class HomePage : TabbedPage {

		MasterPage MasterPage;

		public HomePage (MasterPage master) {
			this.MasterPage = master;

			BackgroundColor = Color.White;

			this.Title = "RenvoTor";

			Children.Add (new CardapioPage (MasterPage));
            Children.Add(new PromocaoPage(MasterPage));
            Children.Add (new CarrinhoPage (MasterPage));

			// When a daily promotion name is set, the promotion tab opens first instead of the
			// menu.
			if (!string.IsNullOrWhiteSpace (Restaurante.PromocaoDia.Nome))
				this.SelectedItem = this.Children [1];
				


		}



		protected override void OnAppearing() {
			base.OnAppearing();
		}



		protected override bool OnBackButtonPressed()
		{
			// Consumes the hardware back press so the home page cannot be left this way.
			return true;
		}
	}
}
