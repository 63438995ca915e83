// Stand-in for AndroidX.RecyclerView.Widget and AndroidX.ViewPager.Widget.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }

        /// <summary>
        /// The layout manager is ignored here; an AndroidX RecyclerView lays out no items until one
        /// is set, and the manager decides where each child goes.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }

        // Headless layout pass: one bound holder per item, in order.
        public void SetAdapter(Adapter adapter)
        {
            RemoveAllViews();
            for (var i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                var holder = adapter.OnCreateViewHolder(this, 0);
                holder.Position = i;
                adapter.OnBindViewHolder(holder, i);
                AddView(holder.ItemView);
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView;
            public View ItemView { get; }
            public int Position { get; internal set; } = -1;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        protected LinearLayoutManager() { }
        protected LinearLayoutManager(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual bool CanScrollVertically() => true;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// spanCount is dropped here; in AndroidX it sets how many cells share each row of a
        /// vertical grid.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) { }
        public GridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) { }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) { }
        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context) { }

        public interface IOnPageChangeListener : IJavaObject { }
    }
}
