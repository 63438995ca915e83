namespace BRINOFEN.Base.Models.Structure
{
    /// <summary>
    /// Key/value row; a key may occur more than once.
    /// </summary>
    public class Settings
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
