/*
 * Pairs a menu category with a Selected flag for binding; setting Selected raises PropertyChanged
 * every time, even when the value is unchanged.
 */
using System.ComponentModel;
using static BRINOFEN.Base.Models.Menu.MenuCategory;

namespace BRINOFEN.Base.ViewModels.Menu
{
	public class SelectCategoryViewModel: INotifyPropertyChanged
	{
		public BRINOFEN.Base.Models.Menu.MenuCategory Category { get; set; }

		private bool _selected;
		public bool Selected
		{
			get { return _selected; }
			set
			{
				_selected = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
