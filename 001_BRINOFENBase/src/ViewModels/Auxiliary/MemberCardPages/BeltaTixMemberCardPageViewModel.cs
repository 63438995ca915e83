/*
 * Shows a membership card for the current user, built from JSON stored in the user's
 * PermissionList. Initialize deserializes that JSON into MembershipCardData, copies its fields
 * into bindable properties, and sets IsMember and IsNotMember as opposite flags for the view. Two
 * commands either close the page or open a registration site in the in-app web page.
 */
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Navigation;
using Newtonsoft.Json;
namespace BRINOFEN.Base.ViewModels.Auxiliary.MemberCardPages
{
	public class BeltaTixMemberCardPageViewModel : BaseViewModel
	{
		// ---------------------------------------
		// Private Variables
		// ---------------------------------------
		private readonly Repository _contentRepository;
        private readonly Services.Interfaces.IErrorLog _errorLog;
        // ---------------------------------------
        // Public Variables
        // ---------------------------------------
        public const string PAGE_NAME = "MemberCardPage";

		string name;
		public string Name
		{
			get => name;
			set => SetProperty(ref name, value);
		}

		string postNoms;
		public string PostNoms
		{
			get => postNoms;
			set => SetProperty(ref postNoms, value);
		}

		bool hasPostNoms;
		public bool HasPostNoms
		{
			get => hasPostNoms;
			set => SetProperty(ref hasPostNoms, value);
		}

		string membershipId;
		public string MembershipId
		{
			get => membershipId;
			set => SetProperty(ref membershipId, value);
		}

		string membershipGradeName;
		public string MembershipGradeName
		{
			get => membershipGradeName;
			set => SetProperty(ref membershipGradeName, value);
		}

		string subEndDate;
		public string SubEndDate
		{
			get => subEndDate;
			set => SetProperty(ref subEndDate, value);
		}

        bool isMember;
        public bool IsMember
		{
			get => isMember;
			set => SetProperty(ref isMember, value);
		}

		bool isNotMember;
		public bool IsNotMember
		{
			get => isNotMember;
			set => SetProperty(ref isNotMember, value);
		}

        public BeltaTixMemberCardPageViewModel(INavigationService navigationService, 
                                            Repository contentRepository, 
                                            Services.Interfaces.IErrorLog errorLog)
            :base(navigationService)
        {
			_contentRepository = contentRepository;
            _errorLog = errorLog; 

			ClosePage = new DelegateCommand(DoClosePage);
			GoToRegister = new DelegateCommand(DoGoToRegister);
        }

		private void DoGoToRegister()
		{
			var url = "https://clientRegistrationSitePlaceholder.com";

			// The string constructor parses a query-string form, so the page receives a single
			// "url" parameter.
			NavigationParameters parametersExternalWebContentPage = new NavigationParameters($"url={url}");
			_navigationService.NavigateAsync("ExternalWebContentPage", parametersExternalWebContentPage);
		}
		
		public DelegateCommand ClosePage { get; set; }
		public DelegateCommand GoToRegister { get; set; }
		private void DoClosePage()
		{
			_navigationService.GoBackAsync();
		}

		public override void Initialize(INavigationParameters parameters)
		{
			var permissionList = _contentRepository.GetCurrentUser().PermissionList;

			// No stored card data means no membership. The other card properties keep their
			// previous values.
			if (string.IsNullOrWhiteSpace(permissionList))
			{
				IsMember = false;
				IsNotMember = true;
				return;
			}

			// Json.NET matches the JSON names to the properties of MembershipCardData,
			// case-insensitively by default. Missing fields stay null.
			var membershipCardData = JsonConvert.DeserializeObject<MembershipCardData>(permissionList);

			Name = membershipCardData.FullName;
			PostNoms = membershipCardData.PostNoms;
			// Decides whether the post-nominals line is shown; a value of only whitespace counts
			// as none.
			HasPostNoms = !string.IsNullOrWhiteSpace(PostNoms);
			MembershipId = membershipCardData.Urn;
			MembershipGradeName = membershipCardData.MembershipGrade;
			SubEndDate = membershipCardData.ExpiryDate;

			// The user is a non-member only when both name and id are blank. A card with the id
			// "A1" but no name still gives IsMember true. The fields copied above stay set either
			// way.
			if (string.IsNullOrWhiteSpace(Name) && 
                string.IsNullOrWhiteSpace(MembershipId))
			{
				IsMember = false;
				IsNotMember = true;
			    return;
			}
            IsMember = true;
			IsNotMember = false;
		}
    }

    /// <summary>
    /// Shape of the JSON held in PermissionList. Every value is kept as a string, including
    /// ExpiryDate.
    /// </summary>
    public class MembershipCardData
    {
		public string FullName { get; set; }
		public string PostNoms { get; set; }
		public string Urn { get; set; }
		public string MembershipGrade { get; set; }
        public string ExpiryDate { get; set; }
    }
}
