/*
 * Two subclasses with empty constructors that add no behavior to Entry or FastImage beyond being
 * distinct types.
 */
using Xamarin.Forms;
using TwinTechs.Controls;

namespace LanbeVik
{
    public class EntrySelectAll : Entry
    {
        public EntrySelectAll()
        {

        }
    }
    public class ImageCircle : FastImage
    {
        public ImageCircle()
        {

        }
    }
}
