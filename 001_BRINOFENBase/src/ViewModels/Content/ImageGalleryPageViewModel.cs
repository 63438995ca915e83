/*
 * Loads an article's images once, on Initialize, and exposes them as displayable paths plus the
 * index to show first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Content
{
	/// <summary>
	/// The images of an article (articleId), from the local Images folder or the server, positioned at selectedImageId.
	/// </summary>
	public class ImageGalleryPageViewModel : BaseViewModel
	{
		private readonly Repository _contentRepository;
		private List<string> _images;
		private int _position;

		public ImageGalleryPageViewModel(INavigationService navigationService, Repository contentRepository) : base(navigationService)
		{
			_contentRepository = contentRepository;
			ClosePage = new DelegateCommand(NavigateBack);
		}

		public DelegateCommand ClosePage { get; }

		public List<string> Images
		{
			get { return _images; }
			set { SetProperty(ref _images, value); }
		}

		public int Position
		{
			get { return _position; }
			set { SetProperty(ref _position, value); }
		}

		public override async void Initialize(INavigationParameters parameters)
		{
			// Initialize is async void, so Images stays null until this query finishes.
			var images = await _contentRepository.GetArticleImagesAsync((string)parameters["articleId"]);
			var folder = DependencyService.Get<IFileAccessService>().GetLocalFilePath("Images");
			// Locations starting with "http" are used as they are; others are file names under the
			// device's Images folder, so "a.jpg" becomes that folder path joined with "a.jpg".
			Images = images.Select(i => i.Location.StartsWith("http") ? i.Location : Path.Combine(folder, i.Location)).ToList();
			// FindIndex gives -1 for an unknown or missing selectedImageId, and Math.Max turns
			// that into 0, the first image.
			Position = Math.Max(0, images.FindIndex(i => i.Id == (string)parameters["selectedImageId"]));
		}
	}
}
