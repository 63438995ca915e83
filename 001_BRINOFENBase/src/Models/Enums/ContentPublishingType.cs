/*
 * ContentManager parses SupportedContentTypes names into these values, so the spelling must match.
 */
namespace BRINOFEN.Base.Models.Enums
{
    public enum ContentPublishingType
    {
        None,
        IssueBased,
        IssueBasedTOC,
        TagBased
    }
}
