// Stand-in for Syncfusion.SfImageEditor.XForms: the image editor as a plain Forms view with its image,
// its toolbar settings (added items, hidden items, the item-selected event) and rotation by 90 degrees.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class ToolbarItem
    {
        public string Name { get; set; }

        public ImageSource Icon { get; set; }
    }

    public class FooterToolbarItem : ToolbarItem
    {
    }

    public class ToolbarItemSelectedEventArgs : EventArgs
    {
        public ToolbarItemSelectedEventArgs(ToolbarItem toolbarItem) => ToolbarItem = toolbarItem;

        public ToolbarItem ToolbarItem { get; }
    }

    public class ToolbarSettings
    {
        internal readonly HashSet<string> HiddenItemNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public double HeaderToolbarHeight { get; set; } = 50;

        public bool IsVisible { get; set; } = true;

        public ObservableCollection<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

        public event EventHandler<ToolbarItemSelectedEventArgs> ToolbarItemSelected;
    }

    public class SfImageEditor : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor), null);

        int _angle;

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public ToolbarSettings ToolbarSettings { get; set; } = new ToolbarSettings();

        /// <summary>
        /// names: item names separated by commas, e.g. "undo, redo, text".
        /// </summary>
        public void SetToolbarItemVisibility(string names, bool isVisible)
        {
            foreach (var name in names.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                if (isVisible)
                    ToolbarSettings.HiddenItemNames.Remove(name);
                else
                    ToolbarSettings.HiddenItemNames.Add(name);
            }
        }

        /// <summary>
        /// Turns the image a quarter clockwise.
        /// </summary>
        public void Rotate() => _angle = (_angle + 90) % 360;
    }
}
