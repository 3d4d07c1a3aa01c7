/*
 * An empty subclass that adds nothing to Picker.
 */
using Xamarin.Forms;

namespace LanbeVik
{
    class PickerDroid : Picker
    {
    }
}
