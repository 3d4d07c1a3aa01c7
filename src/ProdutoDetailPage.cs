/*
 * Builds a product detail screen with an orange title bar, the product's texts, a read-only total
 * beside a quantity stepper, a circular image and a notes editor. Detalhes creates the stepper,
 * total entry and notes editor and stores them in static fields. The toolbar handler later reads
 * those fields to add an ItemPedido to Pedido and return to the root page. Because the fields are
 * static, every instance shares them, and the page built most recently supplies the controls that
 * are read.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LanbeVik
{
	class ProdutoDetailPage : ContentPage
	{
		static Entry LblProdutoValor;
		static Stepper SteProdutoQuantidade;
		static Produto produto;
		static Editor TxtObs;

		public ProdutoDetailPage (Produto prod)
		{
			this.BackgroundColor = Color.FromHex ("FF00762B");
			GASConnect.Track_App_Page ("Escolher Produto Page");

			// This must be set before Detalhes runs on the next lines, because Detalhes computes
			// the initial total from produto.valor.
			produto = prod;
			Title = "";

			Xamarin.Insights.Track("Vizualisou produto", new Dictionary<string,string>{
				{ "Nome", prod.nome },
				{ "Subtipo", prod.subtipo },
				{ "Id", prod.id_prod.ToString() }
			});

			var toolbarItem = new ToolbarItem {
				Text = "+ Adicionar ao pedido",
				Order = ToolbarItemOrder.Primary
			};
			toolbarItem.Clicked += BtnAdd_Clicked;
			ToolbarItems.Add (toolbarItem);

			StackLayout s = new StackLayout {
				Orientation = StackOrientation.Vertical,
			};

			Image img = new Image {
				Source = "japa.png",
				WidthRequest = 16,
				HeightRequest = 16,
			};

			Grid lblGrid = new Grid {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromHex ("FFFF7B1E"),
				HeightRequest = 25,

				ColumnDefinitions = {
					new ColumnDefinition { Width = 26 },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				},

				Padding = new Thickness(10, 0)
			};

			lblGrid.Children.Add (img, 0, 0);

			lblGrid.Children.Add (new Label {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = produto.Titulo,
				TextColor = Color.Black,
				FontSize = 15
			}, 1, 0);

			s.Children.Add (lblGrid);
			s.Children.Add (Detalhes (prod));		

			Content = s;
		}

		/// <summary>
		/// The stepper's double Value is cast to int, so 3.0 becomes 3. The notes text is taken as
		/// typed and may be null if the editor was never touched.
		/// </summary>
		async void BtnAdd_Clicked (object sender, EventArgs e)
		{		
			Pedido.AddProduto (new ItemPedido { 
				Item = produto,
				Observacao = TxtObs.Text,
				Quantidade = (int)SteProdutoQuantidade.Value
			});

			// After the item is added, the page pops every page down to the navigation root, not
			// just itself.
			await Navigation.PopToRootAsync();
		}

		static Grid Detalhes (Produto prod)
		{
			Label produtoNomeLabel = new Label{
				Text = prod.nome,
				FontSize = 15,
				TextColor = Color.White,
			};

			Label produtoDescricaoLabel = new Label {
				Text = prod.descricao,
				FontSize = 15,
				TextColor = Color.Silver,
			};

			Label produtoUnidades = new Label {				
				FontSize = 15,
				TextColor = Color.Silver
			};

			// A count of zero or less is still shown as "1 unidade". The lambda further down
			// treats zero units as a multiplier of 1 in the same way.
			if (prod.unidades <= 1) {
				produtoUnidades.Text = string.Format ("1 unidade");
			} else {
				produtoUnidades.Text = string.Format ("{0} unidades", prod.unidades);
			}

			Label produtoValor = new Label { 
				Text = string.Format ("Valor unitário: R${0}", prod.valor),
				FontSize = 15,
				TextColor = Color.Silver
			};

			Label produtoQuantidadeMinima = new Label{
				Text = prod.DescricaoQuantidadeMinima,
				FontSize = 15,
				TextColor = Color.Silver
			};

			Grid grdQuantidadeMinima = new Grid { 

				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) }
				},

				Padding = new Thickness(0, 10)
			};

			// The entry is disabled, so it serves as a display-only total. This starting text is
			// overwritten near the end of Detalhes.
			LblProdutoValor = new Entry {
				Text = string.Format ("R$ {0} | 1 Quantidade", prod.valor),
				TextColor = Color.Black,
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsEnabled = false
			};

			// Setting Minimum raises Value to at least that minimum, so the stepper starts at the
			// product's minimum quantity when it is above zero.
			SteProdutoQuantidade = new Stepper { 
				Minimum = prod.QuantidadeMinima
			};

			// This handler is empty. The lambda attached below is what updates the labels.
			SteProdutoQuantidade.ValueChanged += Quantidade_ValueChanged;		

			grdQuantidadeMinima.Children.Add (LblProdutoValor, 0, 0);
			grdQuantidadeMinima.Children.Add (SteProdutoQuantidade, 1, 0);

			Label observacaoLbl = new Label {
				Text = "Observações:",
				FontSize = 15,
				TextColor = Color.White
			};

			TxtObs = new Editor {
				HeightRequest = 60
			};

			StackLayout itens = new StackLayout {
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {

					produtoNomeLabel,
					produtoDescricaoLabel,
					produtoUnidades,
					produtoValor,
					produtoQuantidadeMinima,
					grdQuantidadeMinima,
				}
			};

			int size = Device.OnPlatform<int> (128, 128, 128);		

			ImageCircle produtoImage = new ImageCircle {
				Source = prod.UrlImagem,
				WidthRequest = size,
				HeightRequest = size,
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Center
			};

			itens.Children.Add (produtoImage);
			itens.Children.Add (observacaoLbl);
			itens.Children.Add (TxtObs);

			// Two auto-sized rows are declared, but only row 0 receives content.
			Grid grid = new Grid { 
				Padding = new Thickness(10, 0),
				RowDefinitions = {
					new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
					new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }
				}
			};

			grid.Children.Add (itens, 0, 0);

			// With 6 units and a stepper at 3, the label reads "18 unidades" and the total is 3 ×
			// valor. The amount is formatted with the current culture.
			SteProdutoQuantidade.ValueChanged += (sender, e) => {
				int multiplicador = prod.unidades;

				if (multiplicador == 0)
					multiplicador = 1;

				if (multiplicador * e.NewValue <= 1)
					produtoUnidades.Text = string.Format ("1 unidade");
				else
					produtoUnidades.Text = string.Format ("{0} unidades", multiplicador * e.NewValue);

				LblProdutoValor.Text = string.Format ("R$ {0}", (float)e.NewValue * produto.valor);
			};

			// The lambda was attached after the stepper took its starting value, so the initial
			// total is computed here by hand. For example, a minimum of 2 at a price of 5 gives
			// "R$ 10".
			float valor = (float)SteProdutoQuantidade.Value * produto.valor;
			LblProdutoValor.Text = string.Format ("R$ {0}", valor);
			// The unit count follows the same starting value, e.g. minimum 2 of 2 units reads "4 unidades".
			int multiplicadorInicial = prod.unidades == 0 ? 1 : prod.unidades;
			if (multiplicadorInicial * SteProdutoQuantidade.Value > 1)
				produtoUnidades.Text = string.Format ("{0} unidades", multiplicadorInicial * SteProdutoQuantidade.Value);

			return grid;
		}

		static void Quantidade_ValueChanged (object sender, ValueChangedEventArgs e)
		{
		}
	}
}
