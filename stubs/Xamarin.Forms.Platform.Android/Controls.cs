// Stand-in for the renderers of the Forms controls that the app's renderers and effects build on
// (Entry, Editor, Picker, Button, Slider, ProgressBar, WebView, ListView with its cells, and the
// items views), each over its stand-in native control. List rows and items-view items are created
// from their templates for every item, as the native list would for the rows it shows.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AButton = Android.Widget.Button;
using AListView = Android.Widget.ListView;
using AProgressBar = Android.Widget.ProgressBar;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AWebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(EditorRenderer))]
[assembly: ExportRenderer(typeof(Picker), typeof(PickerRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(ButtonRenderer))]
[assembly: ExportRenderer(typeof(Slider), typeof(SliderRenderer))]
[assembly: ExportRenderer(typeof(ProgressBar), typeof(ProgressBarRenderer))]
[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]
[assembly: ExportRenderer(typeof(ListView), typeof(ListViewRenderer))]
[assembly: ExportRenderer(typeof(ItemsView), typeof(ItemsViewRenderer))]
[assembly: ExportCell(typeof(Cell), typeof(CellRenderer))]
[assembly: ExportCell(typeof(ViewCell), typeof(ViewCellRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class PickerEditText : global::Android.Widget.EditText
    {
        public PickerEditText(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The entry's text, placeholder and keyboard are never copied to the native text box,
            // and typing never reaches the element, unlike the Forms renderer, which keeps both in
            // step.
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // The editor's text is never copied to the native text box, and typing never reaches
            // the element, unlike Forms.
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, PickerEditText>
    {
        public PickerRenderer(Context context) : base(context) { }

        protected override PickerEditText CreateNativeControl() => new PickerEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // A tap opens no list of the picker's items and the selected item is never shown,
            // unlike the Forms picker.
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    /// <summary>A tap on the native button clicks the Forms button.</summary>
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context) { }

        protected override AButton CreateNativeControl() => new AButton(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                var button = CreateNativeControl();
                // Only the tap is passed on here; the button's text, colors and font are never
                // copied to the native button, and no pressed or released events are sent, unlike
                // Forms.
                button.Click += (sender, args) => ((IButtonController)Element)?.SendClicked();
                SetNativeControl(button);
            }
        }
    }

    public class SliderRenderer : ViewRenderer<Slider, global::Android.Widget.SeekBar>
    {
        public SliderRenderer(Context context) : base(context) { }

        protected override global::Android.Widget.SeekBar CreateNativeControl() => new global::Android.Widget.SeekBar(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                var seekBar = CreateNativeControl();
                // The seek bar is never set from the slider's value and dragging it never changes
                // the value, unlike Forms, which maps both ways over this 0 to 1000 range.
                seekBar.Max = 1000;
                SetNativeControl(seekBar);
            }
        }
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, AProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context) { }

        /// <summary>
        /// The bar's progress is never set from the element's progress here, unlike Forms.
        /// </summary>
        protected override AProgressBar CreateNativeControl() => new AProgressBar(Context) { Max = 10000 };

        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    /// <summary>Loads the element's source into the native web view and reports navigation back to it.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>, IWebViewDelegate
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override AWebView CreateNativeControl() => new AWebView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var webView = CreateNativeControl();
                    webView.SetWebViewClient(new FormsWebViewClient(this));
                    SetNativeControl(webView);
                }
                e.NewElement.Source?.Load(this);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Element.Source?.Load(this);
        }

        public void LoadHtml(string html, string baseUrl) => Control.LoadDataWithBaseURL(baseUrl, html, "text/html", "UTF-8", null);

        public void LoadUrl(string url) => Control.LoadUrl(url);

        internal IWebViewController ElementController => Element;
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        readonly WebViewRenderer _renderer;

        public FormsWebViewClient(WebViewRenderer renderer) => _renderer = renderer;

        public override void OnPageStarted(AWebView view, string url, global::Android.Graphics.Bitmap favicon)
        {
            // Loading goes on even when a Navigating handler sets Cancel, unlike Forms, which
            // stops the load then.
            _renderer.ElementController?.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url));
        }

        public override void OnPageFinished(AWebView view, string url)
        {
            // Navigated always reports Success here and load errors are never reported, unlike
            // Forms.
            _renderer.ElementController?.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
        }
    }

    /// <summary>Makes a row for every cell of the list (through the cells' renderers) and remakes them when the items change.</summary>
    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(Context context) : base(context) { }

        protected override AListView CreateNativeControl() => new AListView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                ((ITemplatedItemsView<Cell>)e.OldElement).TemplatedItems.CollectionChanged -= OnItemsChanged;
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                ((ITemplatedItemsView<Cell>)e.NewElement).TemplatedItems.CollectionChanged += OnItemsChanged;
                MakeRows();
            }
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeRows();

        void MakeRows()
        {
            ClearRows();
            foreach (Cell cell in ((ITemplatedItemsView<Cell>)Element).TemplatedItems.ToList())
            {
                var renderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell) ?? new CellRenderer();
                Control.AddView(renderer.GetCell(cell, null, Control, Context));
                cell.SendAppearing();
            }
        }

        void ClearRows()
        {
            foreach (var row in Control.Children.ToList())
            {
                if (row is CellRenderer.RowView rowView)
                {
                    rowView.Cell.SendDisappearing();
                    if (rowView.Cell is ViewCell viewCell && viewCell.View != null)
                        Platform.Unrealize(viewCell.View);
                }
                Control.RemoveView(row);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                ((ITemplatedItemsView<Cell>)Element).TemplatedItems.CollectionChanged -= OnItemsChanged;
                ClearRows();
            }
            base.Dispose(disposing);
        }
    }

    public class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            Cell = item;
            // The convertView argument is ignored and a new row is made on every call, unlike
            // Forms, which reuses a view it is given.
            return GetCellCore(item, convertView, parent, context);
        }

        protected Cell Cell { get; private set; }

        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context) => new RowView(context, item);

        /// <summary>The row of a cell in the list.</summary>
        internal class RowView : AViewGroup
        {
            public RowView(Context context, Cell cell) : base(context) => Cell = cell;

            public Cell Cell { get; }
        }
    }

    /// <summary>The row holds the renderers of the cell's view.</summary>
    public class ViewCellRenderer : CellRenderer
    {
        protected override AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            var row = new RowView(context, item);
            var view = ((ViewCell)item).View;
            if (view != null)
                Platform.Realize(view, row, context);
            return row;
        }
    }

    /// <summary>Creates the view of every item from the item template and adds it to the items view as its
    /// logical child (so the platform creates its renderers); remakes them when the items change.</summary>
    public class ItemsViewRenderer : ViewRenderer<ItemsView, AViewGroup>
    {
        INotifyCollectionChanged _observed;

        public ItemsViewRenderer(Context context) : base(context) { }

        protected override AViewGroup CreateNativeControl() => new AViewGroup(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<ItemsView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                MakeItems();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName || e.PropertyName == ItemsView.ItemTemplateProperty.PropertyName)
                MakeItems();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeItems();

        void MakeItems()
        {
            ClearItems();

            _observed = Element.ItemsSource as INotifyCollectionChanged;
            if (_observed != null)
                _observed.CollectionChanged += OnItemsChanged;

            if (Element.ItemsSource == null)
                return;
            foreach (var item in Element.ItemsSource.Cast<object>().ToList())
            {
                var template = Element.ItemTemplate?.SelectDataTemplate(item, Element);
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                Element.AddLogicalChild(view);
            }
        }

        void ClearItems()
        {
            if (_observed != null)
                _observed.CollectionChanged -= OnItemsChanged;
            _observed = null;
            foreach (var child in ((IElementController)Element).LogicalChildren.ToList())
                Element.RemoveLogicalChild(child);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _observed != null)
            {
                _observed.CollectionChanged -= OnItemsChanged;
                _observed = null;
            }
            base.Dispose(disposing);
        }
    }
}
