using System.Collections.Generic;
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
		List<Folder> _issues;

		public ManageLocalDownloadsViewModel(INavigationService navigationService, Repository contentRepository) : base(navigationService)
		{
			_contentRepository = contentRepository;
			ClosePage = new DelegateCommand(NavigateBack);
			Title = "Manage downloads";
		}

		public DelegateCommand ClosePage { get; }

		public List<Folder> Issues
		{
			get => _issues;
			set => SetProperty(ref _issues, value);
		}

		public override async void Initialize(INavigationParameters parameters)
		{
			Issues = await _contentRepository.GetDownloadedMasterFoldersAsync();
		}
	}
}
