// Stand-in for Android's view system (Android.Views, Android.Widget, Android.Graphics.Drawables,
// AndroidX Toolbar): views keep their ids, children and text; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }

    public static class MeasureSpec
    {
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
    }

    public class View : Drawable.ICallback
    {
        ViewStates visibility;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public string ContentDescription { get; set; }
        public float Y { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Setting it tells this view and every descendant, with this view as the changed one.
        /// </summary>
        public ViewStates Visibility
        {
            get => visibility;
            set
            {
                // Every set dispatches, even one with an unchanged value, whereas Android
                // dispatches only on a change.
                visibility = value;
                DispatchVisibilityChanged(this, value);
            }
        }

        internal virtual void DispatchVisibilityChanged(View changedView, ViewStates visibility)
        {
            OnVisibilityChanged(changedView, visibility);
        }

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The spec size is taken whatever its mode, and no onMeasure runs; Android's default
            // measuring uses the suggested minimum for Unspecified.
            MeasuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            MeasuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
        }

        public void Layout(int l, int t, int r, int b)
        {
            // Only a size change counts here, while Android's changed flag is also set by a move
            // to a new position.
            bool changed = Width != r - l || Height != b - t;
            Width = r - l;
            Height = b - t;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }

        public void SetY(float y) => Y = y;

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        public void AddView(View child) => children.Add(child);

        internal override void DispatchVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.DispatchVisibilityChanged(changedView, visibility);
            foreach (var child in children)
            {
                child.DispatchVisibilityChanged(changedView, visibility);
            }
        }

        /// <summary>
        /// Lays every child out over the whole group.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Android leaves this abstract. Here every group, LinearLayout too, stacks each child
            // over its full area, whatever the orientation.
            foreach (var child in children)
            {
                child.Layout(0, 0, r - l, b - t);
            }
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

namespace Android.Views.Accessibility
{
    /// <summary>
    /// Reads the device's TalkBack setting.
    /// </summary>
    public class AccessibilityManager
    {
        public bool IsEnabled => Host.TalkBack;
        public bool IsTouchExplorationEnabled => Host.TalkBack;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public ICallback Callback { get; set; }

        public interface ICallback { }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public int MaxWidth { get; private set; }

        /// <summary>
        /// Android's setWidth fixes both the minimum and the maximum width, but this keeps only the
        /// maximum.
        /// </summary>
        public void SetWidth(int pixels) => MaxWidth = pixels;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        /// <summary>
        /// Android also clears the old drawable's callback and accepts null; here null throws.
        /// </summary>
        public void SetImageDrawable(Drawable drawable) => drawable.Callback = this;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    using Android.Views;
    using Android.Widget;

    public class Toolbar : ViewGroup
    {
        ImageButton navButton;
        Drawable navigationIcon;

        public Toolbar(Context context) : base(context) { }

        /// <summary>
        /// The icon is drawn by the navigation button, so the button is its callback.
        /// </summary>
        public Drawable NavigationIcon
        {
            get => navigationIcon;
            set
            {
                if (navButton == null)
                {
                    navButton = new ImageButton(Context);
                    AddView(navButton);
                }
                navigationIcon = value;
                navButton.SetImageDrawable(value);
            }
        }
    }
}
