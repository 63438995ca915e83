using Prism.Events;

using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.Messages;

namespace BRINOFEN.Base.Events
{
    /// <summary>
    /// The class name differs from its file name; subscribe by FolderSelected, payload a string.
    /// </summary>
    public class FolderSelected : PubSubEvent<string>
    {
    }
}
