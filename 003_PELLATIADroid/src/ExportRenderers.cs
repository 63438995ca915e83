using Xamarin.Forms;
using BRINOFEN.Base.CustomRenderers;
using PELLATIA.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(ConstrainedLabel), typeof(ConstrainedLabelRenderer))]
[assembly: ExportRenderer(typeof(EntryNoUnderline), typeof(EntryNoUnderlineRenderer))]
[assembly: ExportRenderer(typeof(EditorNoUnderline), typeof(EditorNoUnderlineRenderer))]
[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
[assembly: ExportRenderer(typeof(MXWebView), typeof(MXWebViewRenderer))]
[assembly: ExportRenderer(typeof(MXCustomPdfWebView), typeof(MXCustomPdfWebViewRenderer))]
[assembly: ExportRenderer(typeof(BRINOFEN.Base.CustomRenderers.CollectionView), typeof(PELLATIA.Droid.CustomRenderers.CollectionViewComponent.CollectionViewRenderer))]
[assembly: ExportRenderer(typeof(RoundCornersProgressBar), typeof(RoundCornersProgressBarRenderer))]
[assembly: ExportRenderer(typeof(RoundedCornerButton), typeof(RoundedCornerButtonRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(PELLATIA.Droid.CustomRenderers.UIControls.ThemedButton))]
[assembly: ExportRenderer(typeof(NonScrollableListView), typeof(NonScrollableListViewRenderer))]
[assembly: ExportRenderer(typeof(NavigationPage), typeof(CustomNavigationPageRenderer))]
[assembly: ExportRenderer(typeof(MasterDetailPage), typeof(MXMasterDetailPageRenderer))]
