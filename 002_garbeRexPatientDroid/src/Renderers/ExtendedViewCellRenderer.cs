/*
 * Renders every ViewCell through the default cell path, then removes the selection highlight of
 * the hosting Android ListView. The renderer is registered for the base ViewCell type, so all view
 * cells use it, and the list settings are applied again on every cell fetch.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using garbeRex.Patient.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(ViewCell), typeof(ExtendedViewCellRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    //https://stackoverflow.com/questions/30468994/gridview-onitemclick-affters-longclick-on-android-l
    //https://forums.xamarin.com/discussion/21370/listviews-with-viewcells-having-two-onclicks-again-wo-help-please
    //https://forums.xamarin.com/discussion/43336/how-to-change-the-button-color-listview-item-when-the-item-is-clicked
    //https://forums.xamarin.com/discussion/28055/listview-striping-in-viewcell-with-android-listview
    public class ExtendedViewCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);

            // Cells hosted by other view groups are returned unchanged.
            var listView = parent as Android.Widget.ListView;
            if (listView != null)
            {
                // A transparent selector hides the tap and selection highlight, and a transparent
                // cache color hint keeps scrolling from drawing a solid backdrop.
                listView.SetSelector(Android.Resource.Color.Transparent);
                listView.CacheColorHint = Color.Transparent;
            }
            return cell;
        }
    }
}
