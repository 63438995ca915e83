/*
 * RecyclerView adapter for the base project's CollectionView. ItemCount and binding read
 * view.Items at call time, each holder inflates collection_cell with its height converted from dp
 * to pixels, and taps come back through OnItemClick. Selection is kept as a set of positions
 * rather than items, and only OnItemClick changes it, so it is not adjusted when Items changes.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms;
using CollectionView = BRINOFEN.Base.CustomRenderers.CollectionView;

namespace PELLATIA.Droid.CustomRenderers.CollectionViewComponent
{
    /// <summary>
    /// One grid cell per item of the CollectionView, CellHeight (dp) tall. A tap raises onClick with
    /// the item; when items can be selected it toggles the item instead and reports it through
    /// NotifyItemSelectedForList.
    /// </summary>
    public class CollectionAdapter : RecyclerView.Adapter
    {
        readonly CollectionView view;
        readonly bool canSelectItems;
        readonly EventHandler<SelectedItemChangedEventArgs> onClick;
        readonly HashSet<int> selected = new HashSet<int>();

        public CollectionAdapter(CollectionView view, bool canSelectItems, EventHandler<SelectedItemChangedEventArgs> onClick)
        {
            this.view = view;
            this.canSelectItems = canSelectItems;
            this.onClick = onClick;
        }

        public override int ItemCount => view.Items.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.collection_cell, parent, false);
            // E.g. a CellHeight of 120 on a density 2.625 screen gives 315 px; the cast truncates
            // any fraction toward zero.
            itemView.LayoutParameters.Height = (int)(view.CellHeight * parent.Resources.DisplayMetrics.Density);
            return new CollectionViewHolder(itemView, OnItemClick, null);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var cell = (CollectionViewHolder)holder;
            var node = view.Items[position];
            cell.Title.Text = node.Title;
            cell.SubTitle.Text = node.SubTitle;
            // Gone rather than Invisible, so the overlay takes no layout space on cells that are
            // not downloaded.
            cell.DownloadedImageOverlay.Visibility = node.IsDownloaded ? ViewStates.Visible : ViewStates.Gone;
        }

        void OnItemClick(object sender, int position)
        {
            if (!canSelectItems)
            {
                onClick?.Invoke(view, new SelectedItemChangedEventArgs(view.Items[position], position));
                return;
            }
            // HashSet.Add returns false when the position is already present, so one call both
            // detects and records the toggle: a first tap selects and reports true, a second
            // removes and reports false.
            var isSelected = selected.Add(position);
            if (!isSelected)
            {
                selected.Remove(position);
            }
            view.NotifyItemSelectedForList(new KeyValuePair<int, bool>(position, isSelected));
        }
    }
}
