/*
 * Drives form pages that open a select-list or text-editor page for a question and compute CPD
 * points from a unit count. The units command parses its string into UnitsCount and then sets
 * Points to UnitsCount times CPDPointsMultiplier. RecalculatePointsForCPD sets Points from a
 * string without touching UnitsCount. The commands are created in the constructor before the
 * counters are zeroed.
 */
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using BRINOFEN.Base.Events;
using Xamarin.Forms;
using BRINOFEN.Base.Models;
using FFImageLoading;
using Rg.Plugins.Popup.Services;
using BRINOFEN.Base.Services;
using FFImageLoading.Forms;
using BRINOFEN.Base.Services.Interfaces;
using Newtonsoft.Json;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Models.Util;
using Plugin.StoreReview;
using Xamarin.Essentials;

namespace BRINOFEN.Base.ViewModels
{
	public class GenericFormListViewModel : BaseViewModel
	{
		protected readonly Repository _contentRepository;
		protected readonly IAnalytics _analytics;
		protected readonly IEventAggregator _eventAggregator;
		private readonly IPageDialogService _dialogService;

		// CPD 
		protected float _points;
		protected float _unitsCount;

		public GenericFormListViewModel(INavigationService navigationService): base(navigationService)
		{
			InitCommands();
			// With the multiplier at 0, every calculation yields 0 points until
			// CPDPointsMultiplier is assigned.
			CPDPointsMultiplier = 0;
			Points = 0;
			UnitsCount = 0;
		}

		public float CPDPointsMultiplier { get; set; }

		public float Points
		{
			get { return _points; }
			set { SetProperty(ref _points, value); }
		}

		public float UnitsCount
		{
			get { return _unitsCount; }
			set { SetProperty(ref _unitsCount, value); }
		}

		public DelegateCommand<string> OpenSelectListPage { get; set; }
		public DelegateCommand<QustionIdAndText> OpenTextEditorPage { get; set; }

		public DelegateCommand<string> CalculatePoints { get; set; }

		protected void InitCommands()
		{
			OpenSelectListPage = new DelegateCommand<string>(DoOpenSelectListPage);
			OpenTextEditorPage = new DelegateCommand<QustionIdAndText>(DoOpenTextEditorPage);
			CalculatePoints = new DelegateCommand<string>(DoCalculatePoints);
		}

		protected void DoOpenTextEditorPage(QustionIdAndText questionIdAndText)
		{
            // A flag in the application properties stops a second editor from opening. The flag is
            // set before navigating and nothing in this class clears it, so once it is true every
            // later call returns here. A null argument throws when its Id is read.
            if (Application.Current.Properties.ContainsKey("textEditorOpen") && (bool)Application.Current.Properties["textEditorOpen"]){
                return;
            }
            Application.Current.Properties["textEditorOpen"] = true;

            NavigationParameters navigationParameters = new NavigationParameters { { "id", questionIdAndText.Id }, { "text", questionIdAndText.Text } };
			_navigationService.NavigateAsync("TextEditorPage", navigationParameters);
		}

		protected void DoOpenSelectListPage(string id)
		{
			// The id is passed as a query-string style parameter, which Prism parses into the key
			// "id".
			NavigationParameters navigationParameters = new NavigationParameters($"id={id}");
			_navigationService.NavigateAsync("SelectListPage", navigationParameters);
		}

		protected void DoCalculatePoints(string units)
		{
			SetUnitsCountForCPD(units);
		}

		public void SetUnitsCountForCPD(string newUnitCount)
		{
			// Null, blank or non-integer input such as "2.5" leaves both UnitsCount and Points
			// unchanged.
			if (string.IsNullOrWhiteSpace(newUnitCount))
				return;

			int parsedValue = 0;

			if (int.TryParse(newUnitCount, out parsedValue))
			{
				// For example, "4" with a multiplier of 1.5 sets UnitsCount to 4 and Points to 6.
				UnitsCount = parsedValue;
				CalculateCPDPoints();
			}
		}

		protected void CalculateCPDPoints()
		{
			Points = UnitsCount * CPDPointsMultiplier;
		}

		public void RecalculatePointsForCPD(string newUnitCount)
		{
			if (string.IsNullOrWhiteSpace(newUnitCount))
				return;

			int parsedValue = 0;

			if (int.TryParse(newUnitCount, out parsedValue))
			{
				Points = parsedValue * CPDPointsMultiplier;
			}
		}
	}
}
