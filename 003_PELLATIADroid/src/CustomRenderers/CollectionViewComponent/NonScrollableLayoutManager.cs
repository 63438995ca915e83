/*
 * A grid layout manager that reports it cannot scroll vertically, so a RecyclerView using it does
 * not scroll vertically itself. Its constructors pass their arguments straight to
 * GridLayoutManager.
 */
using System;
using Android.Content;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace PELLATIA.Droid.CustomRenderers.CollectionViewComponent
{
    class NonScrollableLayoutManager : GridLayoutManager
    {
        #region Constructors

        public NonScrollableLayoutManager(Context context, int spanCount) : base(context, spanCount)
        {
        }

        public NonScrollableLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public NonScrollableLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, spanCount, orientation, reverseLayout)
        {
        }

        /// <summary>
        /// This is the handle constructor the Xamarin.Android runtime uses to wrap an existing Java
        /// instance.
        /// </summary>
        protected NonScrollableLayoutManager(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Methods

        public override bool CanScrollVertically()
        {
            // Always false, whatever the number of items.
            return false;
        }

        #endregion

    }

}
