using Prism.Events;

using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.Messages;

namespace BRINOFEN.Base.Events
{
    /// <summary>
    /// Subscribe by FolderSelected, payload a string.
    /// </summary>
    public class FolderSelected : PubSubEvent<string>
    {
    }
}
