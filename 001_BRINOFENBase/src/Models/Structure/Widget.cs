/*
 * Widget table row: a name, style properties, a class name and a data query, all as text.
 */
namespace BRINOFEN.Base.Models.Structure
{
    public class Widget
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StyleProperties { get; set; }
        public string ClassName { get; set; }
        public string DataQuery { get; set; }
    }
}
