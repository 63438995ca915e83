/*
 * Plain data holder pairing a Collection array with a next_href string; it has no behavior.
 */
namespace BRINOFEN.Base.ViewModels.Auxiliary.MediaPlayer
{
    public class PlaylistCollections
    {
        public Collection[] collection { get; set; }
        public string next_href { get; set; }
    }
}
