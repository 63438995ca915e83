/*
 * The contract for a pager whose paging can be switched on or off and which is given its carousel
 * element.
 */
namespace PELLATIA.Droid
{
    public interface IViewPager
    {
        void SetPagingEnabled(bool enabled);
        void SetElement(BRINOFEN.Base.CarouselViewControl element);
    }
}
