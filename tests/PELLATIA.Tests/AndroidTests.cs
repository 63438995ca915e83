/*
 * Checks that Android turns the shared custom Xamarin.Forms controls into the native views their
 * renderers should produce, and that a pushed message becomes a notification that opens
 * MainActivity. The first test puts every control on one ContentPage and shows it inside a
 * NavigationPage, which is the Detail of a MasterDetailPage. It waits until that page is shown and
 * rendered, then reads each control's native view back through its renderer. The second test sends
 * two messages through Host.Push, one with a notification part and one with data only, and
 * inspects the intent of the notification each one leaves.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.StandIn;
using BRINOFEN.Base.CustomRenderers;
using BRINOFEN.Base.Models.Templates;
using PELLATIA.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using TextView = Android.Widget.TextView;
using WebView = Android.Webkit.WebView;
using CollectionView = BRINOFEN.Base.CustomRenderers.CollectionView;

namespace PELLATIA.Tests
{
    public class AndroidTests
    {
        /// <summary>
        /// Returns the first child of the renderer's ViewGroup, which the assertions use as the
        /// control's native view; Xamarin.Forms gives no renderer for an element that has not been
        /// rendered, so this fails on a control that is not yet shown.
        /// </summary>
        static Android.Views.View Native(VisualElement element) => Platform.GetRenderer(element).ViewGroup.GetChildAt(0);

        [Fact]
        public void A_shown_page_gets_the_custom_renderers_of_its_controls()
        {
            using var app = new TestApp();
            // Both collection views share these three items, so a native child's index matches an
            // item's index: child 1 shows "B" and child 2 is items[2].
            var items = new List<TemplateWidgetNode> { new() { Title = "A" }, new() { Title = "B" }, new() { Title = "C" } };
            var label = new ConstrainedLabel { MaxLines = 3 };
            var entry = new EntryNoUnderline { HintTextColor = Color.Red };
            var editor = new EditorNoUnderline();
            var hybrid = new HybridWebView { Uri = "https://example.com/a" };
            var web = new MXWebView { OverrideUrls = true };
            var collection = new CollectionView { Items = items, CellType = "grid" };
            var selectable = new CollectionView { Items = items, CellType = "grid", CanSelectItems = true };
            var bar = new RoundCornersProgressBar { CornerRadius = 4 };
            var rounded = new RoundedCornerButton();
            var button = new Button();
            var list = new NonScrollableListView();
            // These capture what the selection and link events deliver, so the clicks made later
            // can be checked.
            object picked = null, chosen = null;
            string link = null;
            collection.ItemSelected += (s, e) => picked = e.SelectedItem;
            selectable.ItemSelectedForList += (s, e) => chosen = e.SelectedItem;
            web.LinkClickedEvent += e => link = e.Link;
            var page = new ContentPage { Content = new StackLayout { Children = { label, entry, editor, hybrid, web, collection, selectable, bar, rounded, button, list } } };
            var root = new MasterDetailPage { Master = new ContentPage { Title = "Menu" }, Detail = new NavigationPage(page) };
            app.App.MainPage = root;
            // The list is the last child of the stack layout, and the test waits for its renderer
            // as well as for the page to be shown before it reads any native view.
            Assert.True(app.RunUntil(() => app.Shown == page && Platform.GetRenderer(list) != null));

            Assert.Equal(3, ((TextView)Native(label)).MaxLines);
            var edit = (TextView)Native(entry);
            Assert.Equal((int)Color.Red.ToAndroid(), edit.HintTextColors.DefaultColor);
            // The no-underline entry is expected to turn off keyboard suggestions on top of plain
            // text input.
            Assert.Equal(Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions, edit.InputType);
            // No line count was set on the editor, yet its native view must show at least five
            // lines.
            Assert.Equal(5, ((TextView)Native(editor)).MinLines);
            Assert.Equal("https://example.com/a", ((WebView)Native(hybrid)).Url);
            var webView = (WebView)Native(web);
            // A local asset URL stays in the web view, while an external https URL is taken over
            // and raises LinkClickedEvent with that URL.
            Assert.False(webView.WebViewClient.ShouldOverrideUrlLoading(webView, "file:///android_asset/a.html"));
            Assert.True(webView.WebViewClient.ShouldOverrideUrlLoading(webView, "https://example.com/b"));
            Assert.Equal("https://example.com/b", link);
            var grid = (Android.Views.ViewGroup)Native(collection);
            Assert.Equal(180, collection.CellHeight);
            // The grid row's native height, 540, is three times the 180 cell height read just
            // before.
            Assert.Equal(540, grid.GetChildAt(1).LayoutParameters.Height);
            Assert.Equal("B", grid.GetChildAt(1).FindViewById<TextView>(Resource.Id.text).Text);
            // Clicking native child 2 must raise ItemSelected with items[2].
            grid.GetChildAt(2).PerformClick();
            Assert.Same(items[2], picked);
            ((Android.Views.ViewGroup)Native(selectable)).GetChildAt(1).PerformClick();
            // With CanSelectItems set, the list event carries a pair of index and selected state,
            // so clicking child 1 gives (1, true).
            Assert.Equal(new KeyValuePair<int, bool>(1, true), chosen);
            // The bar's CornerRadius of 4 is expected to show up as a vertical scale of 4 on the
            // native view.
            Assert.Equal(4f, Native(bar).ScaleY);
            rounded.IsEnabled = false;
            Assert.Equal((int)Android.Graphics.Color.White, ((TextView)Native(rounded)).CurrentTextColor);
            Assert.IsType<Droid.CustomRenderers.UIControls.ThemedButton>(Platform.GetRenderer(button));
            // Detaches the button's renderer from its element; the test only needs this call not
            // to throw.
            Platform.GetRenderer(button).SetElement(null);
            Assert.False(Native(list).VerticalScrollBarEnabled);
            // Renderer types are compared by name rather than by type.
            Assert.Equal("CustomNavigationPageRenderer", Platform.GetRenderer(root.Detail).GetType().Name);
            Assert.Equal("MXMasterDetailPageRenderer", Platform.GetRenderer(root).GetType().Name);
        }

        [Fact]
        public void A_pushed_message_with_or_without_a_notification_part_becomes_a_notification_that_opens_MainActivity_with_its_data()
        {
            using var app = new TestApp();
            // Message "12" carries a notification title and body, while "13" carries data only, so
            // both shapes are tried.
            foreach (var issue in new[] { "12", "13" })
            {
                var message = new Bundle();
                message.PutString("from", "sender-1");
                if (issue == "12")
                {
                    message.PutString("gcm.notification.title", "New issue");
                    message.PutString("gcm.notification.body", "Issue 12 is out");
                }
                message.PutString("issueId", issue);

                Host.Push(message);

                // Single needs exactly one active notification with id 0 after each push, so the
                // second message must replace the first under that id rather than add another.
                var intent = Android.App.NotificationManager.FromContext(Host.Activity).GetActiveNotifications().Single(n => n.Id == 0).Notification.ContentIntent.Intent;
                Assert.Equal(typeof(MainActivity).FullName, intent.Component.ClassName);
                // The issueId sent in the message must reach MainActivity as an intent extra.
                Assert.Equal(issue, intent.GetStringExtra("issueId"));
            }
        }
    }
}
