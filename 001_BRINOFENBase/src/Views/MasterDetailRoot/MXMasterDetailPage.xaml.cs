/*
 * Master-detail page whose event handler ignores its event data and asks the
 * MXMasterDetailPageViewModel in BindingContext to run ManageIsGestureEnabled.
 */
using System;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.MasterDetailRoot
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MXMasterDetailPage : MasterDetailPage
	{
		public MXMasterDetailPage()
		{
			InitializeComponent();
		}

		void OnIsPresentedChanged(object sender, EventArgs e)
		{
			((MXMasterDetailPageViewModel)BindingContext).ManageIsGestureEnabled();
		}
	}
}
