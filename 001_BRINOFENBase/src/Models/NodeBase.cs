/*
 * Common base for stored content nodes: a SQLite primary key, publish data, and a LoadSelf that
 * each subclass uses to build its own view.
 */
using System;
using BRINOFEN.Base.Models.Content;
using Xamarin.Forms;

namespace BRINOFEN.Base.Models
{
    public abstract class NodeBase : IContentNode, IContent
    {
        [SQLite.PrimaryKey]
        public string Id { get; set; }
        public bool IsFreeContent { get; set; }
        public string PublishedDate { get; set; }
        public DateTime PublishedDateTime 
        {
            get
            {
                // Parses on each read; values not in this exact millisecond layout throw
                // FormatException.
                return DateTime.ParseExact(PublishedDate, "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public abstract View LoadSelf();
    }
}
