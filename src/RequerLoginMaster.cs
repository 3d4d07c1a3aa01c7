/*
 * Shows a page titled for logging in, with one white label asking the user to log in; it offers no
 * input or action.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace LanbeVik
{
    class RequerLoginMaster : ContentPage
    {


        public RequerLoginMaster()
        {
            Title = "Log-se";
            var lblQuero = new Label
            {
                Text = "Faça o login",
                FontSize = 18,
                TextColor = Color.White,
            };
            var stack = new StackLayout { Orientation = StackOrientation.Vertical };
            stack.Children.Add(lblQuero);
            Content = stack;

        }

    }
}
