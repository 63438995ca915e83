/*
 * Renders the shared CollectionView as an Android RecyclerView laid out in a grid. When an element
 * is attached, a global helper works out the column count and cell height. The renderer then
 * builds a grid layout manager and a CollectionAdapter and installs the RecyclerView as the native
 * control. Later, a change to Items installs a new adapter. A change to the column count or the
 * collection width installs a new layout manager and works out the cell height again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using BRINOFEN.Base.CustomRenderers;
using BRINOFEN.Base.Entities;
using BRINOFEN.Base.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CollectionView = BRINOFEN.Base.CustomRenderers.CollectionView;

namespace PELLATIA.Droid.CustomRenderers.CollectionViewComponent
{
    public class CollectionViewRenderer : ViewRenderer<CollectionView, RecyclerView>
    {

        RecyclerView recyclerView;

        public CollectionViewRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CollectionView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {

                CollectionView v = e.NewElement;

                DisplayMetrics metrics = this.Resources.DisplayMetrics;
                var widthInDp = ConvertPixelsToDp(metrics.WidthPixels);
                var heightInDp = ConvertPixelsToDp(metrics.HeightPixels);
                // The column count depends on the item count and the cell type. CellHeight is
                // written back to the element before the adapter is built from that element.
                int columns = MXGlobalInfo.GetInstance().CalculateCollectionViewColumns(v.Items.Count, v.CellType);
                v.CellHeight = (int)MXGlobalInfo.GetInstance().CalculateSingleItemHeight(columns, v.CellType, v.ImageAspect);
                recyclerView = new RecyclerView(global::Android.App.Application.Context);
                // With nested scrolling off, the RecyclerView does not pass scroll gestures on to
                // an enclosing scrolling parent.
                recyclerView.NestedScrollingEnabled = false;
                GridLayoutManager layoutManager = new GridLayoutManager(global::Android.App.Application.Context, columns);
                recyclerView.SetLayoutManager(layoutManager);
                CollectionAdapter adapter = new CollectionAdapter(v, v.CanSelectItems, v.OnClickListener);
                recyclerView.SetAdapter(adapter);
                recyclerView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // The 50 px bottom padding, with clipping to padding turned off, lets rows draw
                // into the padding area instead of being cut off at its edge.
                recyclerView.SetPadding(0, 0, 0, 50);
                recyclerView.SetClipToPadding(false);

                SetNativeControl(recyclerView);

                adapter = null;
                recyclerView = null;
                layoutManager = null;

                GC.Collect();

            }


        }


        int ConvertPixelsToDp(float pixelValue)
        {
            // Divides by the screen density and truncates the result. For example, 1080 px at
            // density 3.0 gives 360 dp.
            return (int)(pixelValue / this.Resources.DisplayMetrics.Density);
        }


        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CollectionView.ItemsProperty.PropertyName)
            {
                CollectionView v = this.Element;
                CollectionAdapter adapter = new CollectionAdapter(v, v.CanSelectItems, v.OnClickListener);
                // The old adapter is detached before the new one, which was built from the current
                // Items, is set.
                Control.SetAdapter(null);
                Control.SetAdapter(adapter);
                adapter = null;
                GC.Collect();
            }

            else if (e.PropertyName == CollectionView.ColumnsCountProperty.PropertyName || e.PropertyName == CollectionView.CollectionWidthProperty.PropertyName)
            {
                CollectionView v = this.Element;
                // Here the column count comes from ColumnsCount. In OnElementChanged it comes from
                // the helper calculation instead.
                GridLayoutManager layoutManager = new GridLayoutManager(global::Android.App.Application.Context, v.ColumnsCount);
                // The cell height is worked out again so it matches the new column count.
                v.CellHeight = (int)MXGlobalInfo.GetInstance().CalculateSingleItemHeight(v.ColumnsCount, v.CellType, v.ImageAspect);
                Control.SetLayoutManager(null);
                Control.SetLayoutManager(layoutManager);
                layoutManager = null;
                GC.Collect();
            }


        }

    }
}
