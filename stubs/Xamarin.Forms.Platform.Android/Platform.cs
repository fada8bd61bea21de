// Stand-in for Xamarin.Forms.Platform.Android.Platform (AppCompat): the Forms screen of an activity.
// It shows the application's main page and the modal pages (it is the application's INavigation for
// modals), creates the registered renderer (or the default one) for every element of the shown page,
// so renderers and effects run on stand-in views, lays the page out at the device's screen size,
// sends Appearing/Disappearing as pages come and go (and on activity pause/resume, as the page
// fragments do), and says which page is on screen. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AWindowInsets = Android.Views.WindowInsets;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : INavigation
    {
        internal static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), default(IVisualElementRenderer));

        readonly Context _context;
        readonly AViewGroup _rootView;
        readonly List<Page> _modals = new List<Page>();
        readonly HashSet<Page> _realizedPages = new HashSet<Page>();
        List<Page> _shownChain = new List<Page>();
        Page _root;
        bool _updateScheduled;
        bool _paused;

        internal Platform(Context context)
        {
            _context = context;
            _rootView = new AViewGroup(context);
            var metrics = context.Resources.DisplayMetrics;
            _rootView.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
        }

        /// <summary>The page on the device's screen: the shown page of the top modal page, or of the main page.</summary>
        public static Page ShownPage { get; private set; }

        /// <summary>Raised on the main thread when another page comes on screen.</summary>
        public static event EventHandler ShownPageChanged;

        /// <summary>The element's renderer. A view under a realized one that has none yet (a list row's view) gets it
        /// now, as the list's adapter makes the renderers of the rows it shows; a page gets it when shown.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement bindable)
        {
            if (bindable.GetValue(RendererProperty) == null && !(bindable is Page) && ParentView(bindable) is AViewGroup parent)
                Realize(bindable, parent, parent.Context);
            return (IVisualElementRenderer)bindable.GetValue(RendererProperty);
        }

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        /// <summary>The registered renderer of the element (the default renderer when none is), set to the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>The size a native control would ask for: text at half its font size per character, wrapped
        /// to the width; 40x40 for a view without text.</summary>
        public static SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            double padding = 0;
            switch (view)
            {
                case Label label:
                    text = label.Text ?? label.FormattedText?.ToString();
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text ?? string.Empty;
                    fontSize = button.FontSize;
                    padding = 16;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder ?? string.Empty : entry.Text;
                    fontSize = entry.FontSize;
                    padding = 16;
                    break;
                case Editor editor:
                    text = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder ?? string.Empty : editor.Text;
                    fontSize = editor.FontSize;
                    padding = 16;
                    break;
                case Picker picker:
                    text = picker.SelectedItem?.ToString() ?? picker.Title ?? string.Empty;
                    fontSize = picker.FontSize;
                    padding = 16;
                    break;
            }

            if (text == null)
                return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));

            var width = text.Length * fontSize * 0.5 + padding;
            var lines = 1.0;
            if (width > widthConstraint && widthConstraint > 0)
            {
                lines = Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            var height = lines * fontSize * 1.2 + padding;
            return new SizeRequest(new Size(width, height), new Size(Math.Min(width, fontSize), height));
        }

        #region The shown page

        internal void SetPage(Page page)
        {
            if (_root == page)
                return;

            if (_root == null)
            {
                var application = Application.Current;
                application.DescendantAdded += OnDescendantAdded;
                application.DescendantRemoved += OnDescendantRemoved;
            }

            _root = page;
            _modals.Clear();
            Application.Current.NavigationProxy.Inner = this;
            ScheduleUpdate();
        }

        /// <summary>The activity pauses: the shown page of a page container disappears, as its fragment does.</summary>
        internal void OnPause()
        {
            _paused = true;
            if (_shownChain.Count > 1)
                _shownChain.Last().SendDisappearing();
        }

        internal void OnResume()
        {
            if (!_paused)
                return;
            _paused = false;
            foreach (var page in _shownChain)
                page.SendAppearing();
        }

        internal void Dispose()
        {
            var application = Application.Current;
            if (application != null)
            {
                application.DescendantAdded -= OnDescendantAdded;
                application.DescendantRemoved -= OnDescendantRemoved;
            }
            foreach (var page in _realizedPages.ToList())
                Unrealize(page);
            _realizedPages.Clear();
            ShownPage = null;
        }

        void ScheduleUpdate()
        {
            if (_updateScheduled)
                return;
            _updateScheduled = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _updateScheduled = false;
                UpdateScreen();
            });
        }

        /// <summary>Brings the shown pages' renderers up to date and sends Appearing/Disappearing to the pages
        /// that came on or left the screen.</summary>
        void UpdateScreen()
        {
            var chain = new List<Page>();
            for (var page = _modals.LastOrDefault() ?? _root; page != null; page = ShownChild(page))
                chain.Add(page);

            foreach (var page in _shownChain)
                page.PropertyChanged -= OnShownPagePropertyChanged;
            foreach (var page in chain)
                page.PropertyChanged += OnShownPagePropertyChanged;

            foreach (var page in Enumerable.Reverse(_shownChain))
                if (!chain.Contains(page))
                    page.SendDisappearing();

            var reachable = new HashSet<Page>(new[] { _root }.Concat(_modals).Where(p => p != null).SelectMany(Reachable));
            foreach (var page in _realizedPages.Where(p => !reachable.Contains(p)).ToList())
            {
                Unrealize(page);
                _realizedPages.Remove(page);
            }

            AViewGroup parent = _rootView;
            foreach (var page in chain)
            {
                Realize(page, parent, _context);
                _realizedPages.Add(page);
                parent = (AViewGroup)GetRenderer(page).View;
            }

            var top = chain.FirstOrDefault();
            if (top != null)
            {
                var screen = Device.Info.ScaledScreenSize;
                top.Layout(new Rectangle(0, 0, screen.Width, screen.Height));
                var statusBar = _context.Resources.GetDimensionPixelSize(_context.Resources.GetIdentifier("status_bar_height", "dimen", "android"));
                GetRenderer(top).View.DispatchApplyWindowInsets(new AWindowInsets(0, statusBar, 0, 0));
            }

            var previous = _shownChain;
            _shownChain = chain;
            if (!_paused)
            {
                foreach (var page in chain)
                    if (!previous.Contains(page))
                        page.SendAppearing();
            }

            var shown = chain.LastOrDefault();
            if (shown != ShownPage)
            {
                ShownPage = shown;
                ShownPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void OnShownPagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName || e.PropertyName == nameof(FlyoutPage.Detail)
                || e.PropertyName == nameof(TabbedPage.CurrentPage))
                ScheduleUpdate();
        }

        static Page ShownChild(Page page)
        {
            if (page is FlyoutPage flyoutPage)
                return flyoutPage.Detail;
            return (page as IPageContainer<Page>)?.CurrentPage;
        }

        /// <summary>The page and the pages it holds (a navigation stack, a flyout's pages).</summary>
        static IEnumerable<Page> Reachable(Page page)
        {
            yield return page;
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                foreach (var descendant in Reachable(child))
                    yield return descendant;
        }

        #endregion

        #region Renderers of the elements

        /// <summary>Creates the renderers of the element and of its logical children, under the parent view.
        /// Pages held by a page container are realized when they are shown.</summary>
        internal static void Realize(Element element, AViewGroup parent, Context context)
        {
            var next = parent;
            if (element is VisualElement visual)
            {
                var renderer = (IVisualElementRenderer)visual.GetValue(RendererProperty);
                if (renderer == null)
                {
                    renderer = CreateRendererWithContext(visual, context);
                    SetRenderer(visual, renderer);
                    visual.IsPlatformEnabled = true;
                }
                if (renderer.View.Parent != parent)
                    parent.AddView(renderer.View);
                renderer.UpdateLayout();
                next = renderer.View as AViewGroup ?? parent;
            }

            if (element is IPageContainer<Page> || element is FlyoutPage)
                return;

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Realize(child, next, context);
        }

        /// <summary>Disposes the renderers of the element and of its logical children.</summary>
        internal static void Unrealize(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (!(child is Page))
                    Unrealize(child);
            }

            if (element is VisualElement visual)
            {
                var renderer = (IVisualElementRenderer)visual.GetValue(RendererProperty);
                if (renderer != null)
                {
                    SetRenderer(visual, null);
                    renderer.Dispose();
                }
            }
        }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (Looper.MyLooper() != Looper.MainLooper)
            {
                new Handler(Looper.MainLooper).Post(() => OnDescendantAdded(sender, e));
                return;
            }

            if (e.Element is Page || (e.Element is VisualElement visual && GetRenderer(visual) != null))
                return;
            var parent = ParentView(e.Element);
            if (parent != null)
                Realize(e.Element, parent, _context);
        }

        void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (Looper.MyLooper() != Looper.MainLooper)
            {
                new Handler(Looper.MainLooper).Post(() => OnDescendantRemoved(sender, e));
                return;
            }

            if (e.Element is VisualElement visual && !(e.Element is Page) && e.Element.Parent == null)
                Unrealize(visual);
        }

        /// <summary>The view of the nearest visual ancestor, when that one is realized.</summary>
        static AViewGroup ParentView(Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is VisualElement visual)
                    return GetRenderer(visual)?.View as AViewGroup;
            }
            return null;
        }

        #endregion

        #region INavigation (modal pages)

        IReadOnlyList<Page> INavigation.ModalStack => _modals.ToList();

        IReadOnlyList<Page> INavigation.NavigationStack => new List<Page>();

        void INavigation.InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");

        Task<Page> INavigation.PopAsync() => ((INavigation)this).PopAsync(true);

        Task<Page> INavigation.PopAsync(bool animated) => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);

        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            var modal = _modals.LastOrDefault() ?? throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty.");
            _modals.Remove(modal);
            ScheduleUpdate();
            return Task.FromResult(modal);
        }

        Task INavigation.PopToRootAsync() => ((INavigation)this).PopToRootAsync(true);

        Task INavigation.PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PushAsync(Page page) => ((INavigation)this).PushAsync(page, true);

        Task INavigation.PushAsync(Page page, bool animated) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);

        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            _modals.Add(modal);
            ScheduleUpdate();
            return Task.CompletedTask;
        }

        void INavigation.RemovePage(Page page) => throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");

        #endregion
    }
}
