// Stand-in for Android.Views: views as plain objects holding their properties (bounds, padding,
// background, flags), their touch/click events and window insets; the activity's Window.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; }

        public ViewGroup Parent { get; internal set; }

        public Drawable Background { get; set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public bool ClipToOutline { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        /// <summary>
        /// View never raises Touch or Click, unlike Android, which raises them on user input.
        /// </summary>
        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler Click;

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>Places the view in its parent (pixels) and lays out its content.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            Background?.SetBounds(0, 0, r - l, b - t);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>The view's top-left corner on the screen, in pixels.</summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            // Only the Left and Top of each ancestor are summed, while Android also takes off
            // scroll offsets, applies translations and adds the window's position.
            for (var view = this; view != null; view = view.Parent)
            {
                x += view.Left;
                y += view.Top;
            }
            location[0] = x;
            location[1] = y;
        }

        public virtual WindowInsets OnApplyWindowInsets(WindowInsets insets) => insets;

        public virtual WindowInsets DispatchApplyWindowInsets(WindowInsets insets) => OnApplyWindowInsets(insets);

        public class TouchEventArgs : EventArgs
        {
            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public IReadOnlyList<View> Children => _children;

        public void AddView(View child)
        {
            // A child that already has a parent is moved here, while Android throws an
            // IllegalStateException instead.
            child.Parent?.RemoveView(child);
            child.Parent = this;
            _children.Add(child);
        }

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
                view.Parent = null;
        }

        public override WindowInsets DispatchApplyWindowInsets(WindowInsets insets)
        {
            var result = OnApplyWindowInsets(insets);
            foreach (var child in _children.ToArray())
                child.DispatchApplyWindowInsets(insets);
            return result;
        }
    }

    public class MotionEvent : Java.Lang.Object
    {
        /// <summary>Screen coordinates in pixels.</summary>
        public float RawX { get; }

        public float RawY { get; }
    }

    public class WindowInsets : Java.Lang.Object
    {
        public WindowInsets(int left, int top, int right, int bottom)
        {
            SystemWindowInsetLeft = left;
            SystemWindowInsetTop = top;
            SystemWindowInsetRight = right;
            SystemWindowInsetBottom = bottom;
        }

        public int SystemWindowInsetLeft { get; }

        public int SystemWindowInsetTop { get; }

        public int SystemWindowInsetRight { get; }

        public int SystemWindowInsetBottom { get; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        ShowWhenLocked = 0x80000,
        TurnScreenOn = 0x200000,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LayoutStable = 0x100,
        LayoutFullscreen = 0x400,
        LightStatusBar = 0x2000
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 0x3,
        Right = 0x5,
        CenterVertical = 0x10,
        Center = 0x11,
        Top = 0x30,
        Start = 0x800003,
        End = 0x800005
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        /// <summary>-1: the window follows the system brightness; 0 to 1 overrides it.</summary>
        public float ScreenBrightness { get; set; } = -1f;

        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        WindowManagerLayoutParams _attributes = new WindowManagerLayoutParams();

        public Window(Context context) => DecorView = new ViewGroup(context);

        /// <summary>A copy of the window's attributes; assigning one applies it.</summary>
        public WindowManagerLayoutParams Attributes
        {
            // Android hands back its live attributes object, so edits to it show on the next read.
            // Here the getter copies, and a change is kept only by assigning Attributes.
            get => new WindowManagerLayoutParams { ScreenBrightness = _attributes.ScreenBrightness, Flags = _attributes.Flags };
            set => _attributes = value;
        }

        public View DecorView { get; }

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => _attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => _attributes.Flags &= ~flags;

        /// <summary>
        /// The colour is stored whatever the flags, while Android shows it only with
        /// DrawsSystemBarBackgrounds set and TranslucentStatus clear.
        /// </summary>
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}
