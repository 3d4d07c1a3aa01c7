// Stand-in for TwinTechsForms' FastImage (the package is not served): an Image with a bindable
// ImageUrl, which the platform's renderer would load and cache.
using Xamarin.Forms;

namespace TwinTechs.Controls
{
    public class FastImage : Image
    {
        public static readonly BindableProperty ImageUrlProperty =
            BindableProperty.Create(nameof(ImageUrl), typeof(string), typeof(FastImage), null);

        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }
    }
}
