using System;
using BRINOFEN.Base.Models.Interfaces;
using Xamarin.Forms;

namespace BRINOFEN.Base.Entities
{
	/// <summary>
	/// Grid sizing for CollectionView: a "feed" is one item per row, other cell types two columns
	/// (fewer if there are fewer items); a cell is as wide as its column and tall by the image aspect.
	/// </summary>
	public class MXGlobalInfo
	{
		static MXGlobalInfo _instance;

		public static MXGlobalInfo GetInstance() => _instance ??= new MXGlobalInfo();

		public int CalculateCollectionViewColumns(int itemCount, string cellType) =>
			cellType == "feed" ? 1 : Math.Max(1, Math.Min(2, itemCount));

		/// <summary>
		/// In dp; imageAspect is width / height, 0 gives a square cell.
		/// </summary>
		public double CalculateSingleItemHeight(int columns, string cellType, float imageAspect)
		{
			double width = DependencyService.Get<IDeviceInfo>().ScreenWidth / (double)Math.Max(1, columns);
			return imageAspect > 0 ? width / imageAspect : width;
		}
	}
}
