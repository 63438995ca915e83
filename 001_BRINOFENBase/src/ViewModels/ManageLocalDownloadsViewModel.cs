/*
 * Builds the list of downloaded issues once, when the page is initialized; ClosePage returns to
 * the previous page.
 */
using System.Collections.Generic;
using System.Linq;
using BRINOFEN.Base.Models.Structure;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels
{
	/// <summary>
	/// Lists the issues downloaded to the device.
	/// </summary>
	public class ManageLocalDownloadsViewModel : BaseViewModel
	{
		readonly Repository _contentRepository;
		List<Structure> _issues;

		public ManageLocalDownloadsViewModel(INavigationService navigationService, Repository contentRepository) : base(navigationService)
		{
			_contentRepository = contentRepository;
			ClosePage = new DelegateCommand(NavigateBack);
			Title = "Manage downloads";
		}

		public DelegateCommand ClosePage { get; }

		public List<Structure> Issues
		{
			get => _issues;
			set => SetProperty(ref _issues, value);
		}

		// The folders under the root whose content is on the device.
		public override void Initialize(INavigationParameters parameters)
		{
			// Each root menu item costs one GetFolderIsDownloaded lookup; folders not downloaded
			// are left out, and with none downloaded the list is empty.
			Issues = _contentRepository.GetMenuItems(_contentRepository.GetRootNodeId()).Where(x => _contentRepository.GetFolderIsDownloaded(x.NodeId)).ToList();
		}
	}
}
