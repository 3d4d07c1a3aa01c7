/*
 * Defines two list cells for the cart, a product row and a promotion row. Each lays out a
 * two-column grid, binds labels by property name to the row's item and adds a destructive
 * "Remover" context action.
 */
using Xamarin.Forms;
using TwinTechs.Controls;
using LanbeVik.Control;

namespace LanbeVik
{
    class CarrinhoCell : ViewCell
    {
        public CarrinhoCell()
        {
            // The first column takes all spare width and the second sizes to its content; both
            // rows size to their content, and a vertical padding of 5 separates rows.
            var grid = new Grid { 
                ColumnDefinitions = 
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Auto) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                Padding = new Thickness(0,5)
            };

            var labelProduto = new Label { FontSize = 15, TextColor = Color.Black };
            // Binding paths are resolved by name against the item's BindingContext at runtime, so
            // a missing property leaves the label blank instead of failing.
            labelProduto.SetBinding(Label.TextProperty, "NomeQuantidade");
            var labelDescricao = new Label { FontSize = 12, TextColor = Color.Black };
            // On iOS the description stays on one line instead of wrapping.
            if (Device.OS==TargetPlatform.iOS)labelDescricao.LineBreakMode = LineBreakMode.NoWrap;
            labelDescricao.SetBinding(Label.TextProperty, "Descricao");
            var labelValor = new Label { FontSize = 15, TextColor = Color.Black };
            labelValor.SetBinding(Label.TextProperty, "ValorString");


            // Name and description stack in the left column, and the price sits at the top of the
            // right column.
            grid.Children.Add(labelProduto, 0, 0);
            grid.Children.Add(labelDescricao, 0, 1);
            grid.Children.Add(labelValor, 1, 0);

            // IsDestructive marks the action as a delete for platform styling; swiping or
            // long-pressing the row shows it.
            var menuRemover = new MenuItem { Text = "Remover", IsDestructive = true };
            ContextActions.Add(menuRemover);

            View = grid;
        }
    }
    class PromocaoCarrinhoCell : ViewCell
    {
        public PromocaoCarrinhoCell()
        {
            var grid = new Grid { 
                ColumnDefinitions = 
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Auto) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                Padding = new Thickness(0,5)
            };

            var labelProduto = new Label { FontSize = 15, TextColor = Color.Black };
            labelProduto.SetBinding(Label.TextProperty, "NomeQuantidade");
            var labelDescricao = new Label { FontSize = 12, TextColor = Color.Black };
            if (Device.OS==TargetPlatform.iOS)labelDescricao.LineBreakMode = LineBreakMode.NoWrap;
            // Binds DescricaoPedida instead of Descricao, and only the name and description are
            // placed in the grid, so this row shows no price.
            labelDescricao.SetBinding(Label.TextProperty, "DescricaoPedida");
            var labelValor = new Label { FontSize = 15, TextColor = Color.Black };


            grid.Children.Add(labelProduto, 0, 0);
            grid.Children.Add(labelDescricao, 0, 1);

            var menuRemover = new MenuItem { Text = "Remover", IsDestructive = true };
            ContextActions.Add(menuRemover);

            View = grid;
        }
    }
}
