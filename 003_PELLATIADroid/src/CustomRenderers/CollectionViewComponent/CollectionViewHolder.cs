/*
 * Holds the views of one collection cell. It finds the title, subtitle and two image views by
 * resource id, and applies the app's bold font to the title and its base font to the subtitle,
 * both loaded from assets. A global template flag decides whether the subtitle is shown. A click
 * on the whole cell calls the item callback with the holder's position.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FFImageLoading.Views;

namespace PELLATIA.Droid.CustomRenderers.CollectionViewComponent
{

    public class CollectionViewHolder : RecyclerView.ViewHolder
    {
        public ImageViewAsync Image { get; private set; }
        public ImageViewAsync DownloadedImageOverlay { get; private set; }
        public TextView SectionTitle { get; private set; }
        public TextView Title { get; private set; }
        public TextView SubTitle { get; private set; }
        public View BottomBorder { get; private set; }
        /// <summary>
        /// Settable, so the callback used by OnItemClick can be replaced after construction.
        /// </summary>
        public Action<object, int> ItemClickAction { get; set; }
        public Action<object, int> ActorSelectBtnClickAction { get; set; }

        public CollectionViewHolder(View itemView, Action<object, int> listener, Action<object, int> buttonClickListener)
            : base(itemView)
        {

            Title = itemView.FindViewById<TextView>(Resource.Id.text);
            SubTitle = itemView.FindViewById<TextView>(Resource.Id.subtitleText);
            Image = itemView.FindViewById<ImageViewAsync>(Resource.Id.cropImageView);
            DownloadedImageOverlay = itemView.FindViewById<ImageViewAsync>(Resource.Id.image);
            ItemClickAction = listener;
            ActorSelectBtnClickAction = buttonClickListener;
            // Removing the handler before adding it keeps it attached only once if the same item
            // view reaches this constructor again.
            itemView.Click -= OnItemClick;
            itemView.Click += OnItemClick;
            // The asset path is built as "Fonts/" plus the configured font name plus ".ttf". Both
            // typefaces are loaded again for every holder.
            Typeface myriadRegularTypeface = Typeface.CreateFromAsset(itemView.Context.Assets, "Fonts/" + BRINOFEN.Base.Infrastructure.MXConstants.CURRENT_APP_BASE_FONT + ".ttf");
            Typeface myriadBlackTypeface = Typeface.CreateFromAsset(itemView.Context.Assets, "Fonts/" + BRINOFEN.Base.Infrastructure.MXConstants.CURRENT_APP_BASE_FONT_BOLD + ".ttf");
            Title.SetTypeface(myriadBlackTypeface, TypefaceStyle.Normal);
            SubTitle.SetTypeface(myriadRegularTypeface, TypefaceStyle.Normal);
            // Gone rather than Invisible, so a hidden subtitle takes up no space in the cell.
            SubTitle.Visibility = BRINOFEN.Base.Infrastructure.MXConstants.TEMPLATE_HAS_SUBTITLE ? ViewStates.Visible : ViewStates.Gone;
        }

        void OnItemClick(object sender, EventArgs e)
        {
            // The position is read when the click happens, not when the holder was created, so it
            // follows the item after rebinding.
            ItemClickAction(sender, Position);
        }

        void OnActorSelectBtnClick(object sender, EventArgs e)
        {
            ActorSelectBtnClickAction(sender, Position);
        }
    }
}
