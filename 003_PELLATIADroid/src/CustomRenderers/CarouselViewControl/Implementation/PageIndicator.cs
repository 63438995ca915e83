/*
 * Declares what a page indicator tied to a ViewPager must offer. It is itself a page-change
 * listener and Java object, and it can pass page changes on to another listener.
 */
using System;
using Android.Runtime;
using AndroidX.ViewPager.Widget;

namespace PELLATIA.Droid.CustomRenderers.CarouselViewControl.Implementation
{

    // ReSharper disable once InconsistentNaming
    public interface PageIndicator : ViewPager.IOnPageChangeListener, IJavaObject, global::System.IDisposable
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);
        void SetCurrentItem(int item);
        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
        void NotifyDataSetChanged();
    }
}
