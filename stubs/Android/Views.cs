// Stand-in for Android.Views: the view tree, layout inflation from the app's layout resources, touch events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        /// <summary>
        /// ScrollY always reads 0 in this stub and has no setter, unlike Android, where it is the
        /// view's vertical scroll offset and can be set.
        /// </summary>
        public int ScrollY { get; }
        public ViewStates Visibility { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool NestedScrollingEnabled { get; set; } = true;
        public float ScaleY { get; set; } = 1f;
        public StateListAnimator StateListAnimator { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;

        /// <summary>
        /// These four methods do nothing in this stub, while Android stores the padding and
        /// background and places the view at the given edges.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetBackgroundResource(int resid) { }
        public void SetBackgroundColor(Graphics.Color color) { }
        public void Layout(int l, int t, int r, int b) { }

        public class TouchEventArgs : EventArgs
        {
            public MotionEvent Event { get; }
            public bool Handled { get; set; }
        }

        public class ScrollChangeEventArgs : EventArgs { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public View GetChildAt(int index) => children[index];
        internal IEnumerable<View> Children => children;
        internal void AddView(View child) => children.Add(child);
        internal void RemoveAllViews() => children.Clear();
        public void SetClipToPadding(bool clipToPadding) { }
        internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams
        {
            public const int MatchParent = -1, WrapContent = -2;
            /// <summary>
            /// The width is dropped in this stub, unlike Android's LayoutParams, which keeps it in
            /// Width.
            /// </summary>
            public LayoutParams(int width, int height) => Height = height;
            public int Height { get; set; }
        }
    }

    public enum ViewStates { Visible = 0, Gone = 8 }

    public class MotionEvent
    {
        readonly float y;
        public MotionEventActions Action { get; }
        public float GetY() => y;
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Mask = 255 }

    // Builds views from the app's Resources/layout/<name>.xml as Android's inflater does.
    public class LayoutInflater
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(XElement.Load(Resources.LayoutFile(resource)));
            if (!attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement e)
        {
            var n = e.Name.LocalName;
            var asm = typeof(View).Assembly;
            var type = asm.GetType(n) ?? asm.GetType("Android.Widget." + n) ?? asm.GetType("Android.Views." + n, true);
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)e.Attribute(A + "id");
            if (id != null) view.Id = Resources.GetId("Id", id.Substring(id.IndexOf('/') + 1));
            view.LayoutParameters = new ViewGroup.LayoutParams(Size(e, "layout_width"), Size(e, "layout_height"));
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Create(child));
            return view;
        }

        /// <summary>
        /// Only dp sizes parse here, so a "px", "sp" or "dip" size that Android accepts throws
        /// FormatException in this stub.
        /// </summary>
        int Size(XElement e, string name)
        {
            var s = (string)e.Attribute(A + name);
            return s == "match_parent" || s == "fill_parent" ? ViewGroup.LayoutParams.MatchParent
                : s == "wrap_content" ? ViewGroup.LayoutParams.WrapContent
                : (int)(float.Parse(s.Replace("dp", ""), System.Globalization.CultureInfo.InvariantCulture) * context.Resources.DisplayMetrics.Density);
        }
    }
}
