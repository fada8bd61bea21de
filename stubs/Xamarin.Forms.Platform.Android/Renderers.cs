// Stand-in for the renderer base of Xamarin.Forms.Platform.Android: IVisualElementRenderer,
// VisualElementRenderer<T> (a ViewGroup that follows its element: property changes, bounds in
// pixels, effects attached with the renderer as Container), ViewRenderer<TView,TNative> (with the
// native Control as the effects' Control), the default renderer, PlatformEffect, the export
// attributes and the extension methods the renderers call.
using System;
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The Forms interface also carries the element-changed event, the tracker, the desired size
    /// and more; only these members exist here.
    /// </summary>
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);

        void UpdateLayout();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        bool _disposed;

        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (!(element is TElement typed))
                throw new ArgumentException($"{nameof(element)} must be of type {typeof(TElement).Name}");
            SetElement(typed);
        }

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;

            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                if (oldElement.EffectControlProvider == this)
                    oldElement.EffectControlProvider = null;
            }

            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));

            if (element != null)
                element.EffectControlProvider = this;
        }

        /// <summary>Places this view at the element's bounds, in pixels of the device.</summary>
        public void UpdateLayout()
        {
            if (Element == null || Element.Width < 0 || Element.Height < 0)
                return;
            var density = Context.Resources.DisplayMetrics.Density;
            var bounds = Element.Bounds;
            Layout((int)(bounds.X * density), (int)(bounds.Y * density), (int)((bounds.X + bounds.Width) * density), (int)((bounds.Y + bounds.Height) * density));
        }

        /// <summary>
        /// Only subclasses hear of the change here; Forms also raises the renderer's ElementChanged
        /// event to its subscribers.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.XProperty.PropertyName || e.PropertyName == VisualElement.YProperty.PropertyName
                || e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                UpdateLayout();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
                OnRegisterEffect(platformEffect);
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect) => effect.SetContainer(this);

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
                if (Element != null)
                {
                    Element.PropertyChanged -= OnElementPropertyChanged;
                    if (Element.EffectControlProvider == this)
                        Element.EffectControlProvider = null;
                    if (Element.GetValue(Platform.RendererProperty) == this)
                        Platform.SetRenderer(Element, null);
                }
                Parent?.RemoveView(this);
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            Control?.Layout(0, 0, r - l, b - t);
        }

        protected override void OnRegisterEffect(PlatformEffect effect)
        {
            base.OnRegisterEffect(effect);
            effect.SetControl(Control);
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context) { }
    }

    /// <summary>The renderer of an element that has none registered (layouts, pages, plain views).</summary>
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            AColor.Argb((byte)(255 * self.A), (byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B));
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp) => (float)Math.Round(dp * self.Resources.DisplayMetrics.Density);
    }
}
