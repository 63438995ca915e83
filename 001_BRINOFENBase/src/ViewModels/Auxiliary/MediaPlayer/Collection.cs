namespace BRINOFEN.Base.ViewModels.Auxiliary.MediaPlayer
{
    /// <summary>
    /// One entry of a playlist page.
    /// </summary>
    public class Collection
    {
    }
}
