/*
 * Re-applies an entry's custom font to its Android text field whenever the entry's IsPassword
 * property changes. OnAttached subscribes to the entry's PropertyChanged and OnDetached
 * unsubscribes, so the handler runs only while the effect is attached.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using garbeRex.Patient.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;

[assembly: ExportEffect(typeof(PasswordEntryEffect), nameof(PasswordEntryEffect))]
namespace garbeRex.Patient.Droid.Effects
{
    public class PasswordEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is FormsEditText)
            {
                (Element as Entry).PropertyChanged += PasswordEntryEffect_PropertyChanged;
            }
        }

        void PasswordEntryEffect_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPassword")
            {
                // Any failure here, such as a null FontFamily or a missing asset, is swallowed and
                // leaves the current typeface unchanged.
                try
                {
                    // Only the part before '#' is used as the asset file name; e.g.
                    // "font.ttf#Font" loads the asset "font.ttf".
                    string fontName = (Element as Entry).FontFamily.Split('#')[0];
                    Typeface typeface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, fontName);
                    (Control as FormsEditText).Typeface = typeface;
                }
                catch
                {
                }
            }
        }

        protected override void OnDetached()
        {
            (Element as Entry).PropertyChanged -= PasswordEntryEffect_PropertyChanged;
        }
    }
}
