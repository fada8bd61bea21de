// Stand-in for Syncfusion.SfPdfViewer.XForms: the PDF viewer as a plain Forms view. It holds its display
// settings, loads the document of the stream it is given (raising DocumentLoaded) and unloads it.
using System;
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode
    {
        PageByPage,
        Continuous
    }

    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).Load((Stream)newValue));

        public static readonly BindableProperty IsToolbarVisibleProperty =
            BindableProperty.Create(nameof(IsToolbarVisible), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty PageViewModeProperty =
            BindableProperty.Create(nameof(PageViewMode), typeof(PageViewMode), typeof(SfPdfViewer), PageViewMode.Continuous);

        public static readonly BindableProperty EnableScrollHeadProperty =
            BindableProperty.Create(nameof(EnableScrollHead), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty HorizontalOffsetProperty =
            BindableProperty.Create(nameof(HorizontalOffset), typeof(double), typeof(SfPdfViewer), 0d);

        public static readonly BindableProperty VerticalOffsetProperty =
            BindableProperty.Create(nameof(VerticalOffset), typeof(double), typeof(SfPdfViewer), 0d);

        public static readonly BindableProperty ZoomPercentageProperty =
            BindableProperty.Create(nameof(ZoomPercentage), typeof(float), typeof(SfPdfViewer), 100f);

        Stream _document;

        public event EventHandler DocumentLoaded;

        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        public bool IsToolbarVisible
        {
            get => (bool)GetValue(IsToolbarVisibleProperty);
            set => SetValue(IsToolbarVisibleProperty, value);
        }

        public PageViewMode PageViewMode
        {
            get => (PageViewMode)GetValue(PageViewModeProperty);
            set => SetValue(PageViewModeProperty, value);
        }

        public bool EnableScrollHead
        {
            get => (bool)GetValue(EnableScrollHeadProperty);
            set => SetValue(EnableScrollHeadProperty, value);
        }

        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        public float ZoomPercentage
        {
            get => (float)GetValue(ZoomPercentageProperty);
            set => SetValue(ZoomPercentageProperty, value);
        }

        /// <summary>
        /// Releases the loaded document; the stream stays with its owner.
        /// </summary>
        public void Unload() => _document = null;

        void Load(Stream stream)
        {
            // The stub never reads the stream, so any stream that is not null, PDF or not, raises
            // DocumentLoaded at once; Syncfusion's viewer parses the document first.
            _document = stream;
            if (stream != null)
                DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
