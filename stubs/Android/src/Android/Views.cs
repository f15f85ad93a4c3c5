// Stand-in for Android.Views and Android.Views.InputMethods (Mono.Android): View and ViewGroup
// (what renderers and native controls are), touch events, the system UI flags, Window with its
// decor view and insets controller, the window manager's metrics, ViewConfiguration and the
// InputMethodManager (the soft keyboard). Views keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using DeviceStandIn;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper()
        {
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x;
        readonly float y;

        internal MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }

        public float GetX() => x;

        public float GetY() => y;
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightNavigationBar = 0x10,
        LightStatusBar = 0x2000,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    public enum ScrollbarStyles
    {
        InsideOverlay = 0,
        InsideInset = 0x01000000,
        OutsideOverlay = 0x02000000,
        OutsideInset = 0x03000000,
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }

        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        int left, top, right, bottom;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public IViewParent Parent { get; internal set; }

        public bool IsAttachedToWindow { get; private set; }

        /// <summary>Set by the window on its decor view; the other views take their parent's.</summary>
        internal Android.OS.IBinder AttachedWindowToken;

        /// <summary>The token of the window the view is attached to; null while detached.</summary>
        public Android.OS.IBinder WindowToken => !IsAttachedToWindow ? null : AttachedWindowToken ?? (Parent as View)?.WindowToken;

        public bool IsFocused { get; private set; }

        public Drawable Background { get; private set; }

        /// <summary>The drawable resource last set as background, 0 when a drawable object was set.</summary>
        public int BackgroundResource { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int MinimumHeight { get; private set; }

        public int MinimumWidth { get; private set; }

        public ScrollbarStyles ScrollBarStyle { get; set; }

        public bool ScrollbarFadingEnabled { get; set; } = true;

        public bool VerticalScrollBarEnabled { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public int Width => right - left;

        public int Height => bottom - top;

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackground(Drawable background)
        {
            Background = background;
            BackgroundResource = 0;
        }

        public void SetBackgroundResource(int resid)
        {
            BackgroundResource = resid;
            Background = null;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        /// <summary>Places the view; listeners hear of it when its bounds change.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldLeft = left, oldTop = top, oldRight = right, oldBottom = bottom;
            left = l;
            top = t;
            right = r;
            bottom = b;
            if (l != oldLeft || t != oldTop || r != oldRight || b != oldBottom)
            {
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, oldLeft, oldTop, oldRight, oldBottom));
            }
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var handler = Touch;
            if (handler != null)
            {
                var args = new TouchEventArgs(true, e);
                handler(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }

            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            IsAttachedToWindow = false;
            OnDetachedFromWindow();
        }

        /// <summary>
        /// Unlike Android, this always marks the view focused and returns true, whether or not the
        /// view is focusable. It also leaves IsFocused set on any view that held focus before,
        /// where Android moves focus away from it.
        /// </summary>
        public bool RequestFocus()
        {
            IsFocused = true;
            return true;
        }

        public void ClearFocus() => IsFocused = false;

        /// <summary>The part of the window not covered by the status bar or the soft keyboard.</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = Phone.StatusBarHeight;
            outRect.Right = Phone.ScreenWidth;
            outRect.Bottom = Phone.ScreenHeight - Phone.InputMethods.KeyboardHeight;
        }

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public int Left { get; }

            public int Top { get; }

            public int Right { get; }

            public int Bottom { get; }

            public int OldLeft { get; }

            public int OldTop { get; }

            public int OldRight { get; }

            public int OldBottom { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>True while a child has asked this group not to take over its touch stream.</summary>
        public bool DisallowIntercept { get; private set; }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        /// <summary>
        /// Unlike Android, which throws IllegalStateException when the child already has a parent,
        /// this stub adds the child without checking. A child added to a second group ends up
        /// listed in both, with Parent pointing at the last one.
        /// </summary>
        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
            if (IsAttachedToWindow)
            {
                child.DispatchAttachedToWindow();
            }
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.Parent = null;
                if (child.IsAttachedToWindow)
                {
                    child.DispatchDetachedFromWindow();
                }
            }
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in children)
            {
                child.DispatchAttachedToWindow();
            }
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in children)
            {
                child.DispatchDetachedFromWindow();
            }

            base.DispatchDetachedFromWindow();
        }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>
        /// Unlike Android, this stub offers the event to every child, topmost first, without
        /// hit-testing the event's coordinates against the child's bounds. It also never clears
        /// DisallowIntercept when a Down event arrives, whereas Android resets that request at the
        /// start of each gesture. Once a child sets it, this group stops intercepting until the
        /// child clears it.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!DisallowIntercept && OnInterceptTouchEvent(e))
            {
                return base.DispatchTouchEvent(e);
            }

            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i].DispatchTouchEvent(e))
                {
                    return true;
                }
            }

            return base.DispatchTouchEvent(e);
        }

        public override View FindViewById(int id)
        {
            if (Id == id)
            {
                return this;
            }

            foreach (var child in children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        ViewConfiguration()
        {
        }

        public static ViewConfiguration Get(Context context) => new ViewConfiguration();

        public bool HasPermanentMenuKey => Phone.HasPermanentMenuKey;
    }

    public interface IWindowInsetsController
    {
        int SystemBarsAppearance { get; }

        void SetSystemBarsAppearance(int appearance, int mask);
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            var decor = new ViewGroup(context);
            decor.AddView(new ViewGroup(context) { Id = Android.Resource.Id.Content });
            decor.AttachedWindowToken = new Android.OS.Binder();
            decor.DispatchAttachedToWindow();
            DecorView = decor;
            InsetsController = new InsetsControllerImpl();
        }

        public View DecorView { get; }

        public IWindowInsetsController InsetsController { get; }

        public Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public View FindViewById(int id) => DecorView.FindViewById(id);

        sealed class InsetsControllerImpl : IWindowInsetsController
        {
            public int SystemBarsAppearance { get; private set; }

            public void SetSystemBarsAppearance(int appearance, int mask) =>
                SystemBarsAppearance = (SystemBarsAppearance & ~mask) | (appearance & mask);
        }
    }

    public class WindowMetrics : Java.Lang.Object
    {
        internal WindowMetrics(Rect bounds)
        {
            Bounds = bounds;
        }

        public Rect Bounds { get; }
    }

    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetRealSize(Point outSize)
        {
            outSize.X = Phone.ScreenWidth;
            outSize.Y = Phone.ScreenHeight;
        }
    }

    public interface IWindowManager
    {
        WindowMetrics CurrentWindowMetrics { get; }

        Display DefaultDisplay { get; }
    }

    internal sealed class PhoneWindowManager : Java.Lang.Object, IWindowManager
    {
        public WindowMetrics CurrentWindowMetrics => new WindowMetrics(new Rect(0, 0, Phone.ScreenWidth, Phone.ScreenHeight));

        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>True while a text field has the soft keyboard's input.</summary>
        public bool IsAcceptingText { get; internal set; }

        /// <summary>The soft keyboard's height in pixels; 0 while it is hidden.</summary>
        internal int KeyboardHeight => IsAcceptingText ? Phone.KeyboardHeight : 0;

        /// <summary>
        /// Unlike Android, this stub ignores the flags, so ImplicitOnly and NotAlways still hide a
        /// keyboard that was shown explicitly. Any non-null token hides the keyboard, not just the
        /// token of the window that holds the input.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            // No window holds the input under a null token, so nothing is hidden.
            if (windowToken == null)
            {
                return false;
            }

            bool wasShown = IsAcceptingText;
            IsAcceptingText = false;
            return wasShown;
        }
    }
}
