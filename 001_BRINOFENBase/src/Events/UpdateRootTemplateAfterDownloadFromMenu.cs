/*
 * Internal Prism event without a payload, raised through Publish with no arguments.
 */
using BRINOFEN.Base.Events;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class UpdateRootTemplateAfterDownloadFromMenu : PubSubEvent
    { 
    }
}
