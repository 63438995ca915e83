/*
 * Payloads that name an article and, within it, a reference or a selected gallery image by id.
 */
namespace BRINOFEN.Base.Messages
{
    public class LoadReferenceMessage
    {
        public string ArticleId { get; set; }
        public string ReferenceId { get; set; }
    }

    public class ImageGalleryArticleAndSelectedImageIdsMessage
    {
        public string ArticleId { get; set; }
        public string SelectedImageId { get; set; }
    }
}
