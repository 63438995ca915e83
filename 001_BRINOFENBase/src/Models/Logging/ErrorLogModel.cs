/*
 * ErrorLog table row; the table's auto-increment Id has no property here.
 */
using SQLite;

namespace BRINOFEN.Base.Models.Logging
{
    [Table("ErrorLog")]
    public class ErrorLogModel
    {
        public string ExceptionMessage { get; set; }
        public string StackTrace { get; set; }
        public string DateStamp { get; set; }
        public string AppId { get; set; }
    }
}
