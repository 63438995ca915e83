namespace BRINOFEN.Base.Models.Util
{
    public class QustionIdAndText
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }
}
