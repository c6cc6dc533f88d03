// Stand-in for Mono.Android / AndroidX / Material: Android.Views (View, ViewGroup, Window), the keyboard, Android.Widget layouts, TabLayout, ViewPager
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>The size from the last layout pass (none runs here).</summary>
        public int Width { get; }
        public int Height { get; }
        public Drawable Background { get; set; }
        public bool IsFocused { get; private set; }
        public bool IsLayoutRequested { get; private set; }

        /// <summary>
        /// This stub only sets a flag, unlike Android, which schedules a measure and layout pass.
        /// </summary>
        public void RequestLayout() => IsLayoutRequested = true;

        /// <summary>
        /// This stub always succeeds and sets IsFocused, unlike Android, which returns false for
        /// views that cannot take focus.
        /// </summary>
        public bool RequestFocus() => IsFocused = true;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>This view or the first descendant with that id.</summary>
        public virtual View FindViewById(int id) => Id == id ? this : null;

        protected virtual void OnDraw(Canvas canvas) { }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;

        /// <summary>
        /// This stub accepts a view already added, unlike Android, which throws when the child
        /// already has a parent.
        /// </summary>
        public void AddView(View child) => _children.Add(child);

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public class LayoutParams
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }

    public class WindowManagerLayoutParams
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager
    {
        /// <summary>The view the on-screen keyboard types into, null while it is hidden.</summary>
        public View ActiveView { get; private set; }

        /// <summary>
        /// This stub only records the view and returns true, unlike Android, which opens the
        /// keyboard and can return false.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            ActiveView = view;
            return true;
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : Android.Views.ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : global::Android.Views.ViewGroup
    {
        public TabLayout(Context context) : base(context) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
    }
}
