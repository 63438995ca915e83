/*
 * Holds app-wide constants: the root node key, the rate-app result keys, the base font names and a
 * template flag. Because these are const, their values are compiled into each assembly that reads
 * them.
 */
namespace BRINOFEN.Base.Infrastructure
{
    public static class MXConstants
    {
        public const string ROOT_NODE = "root";
        public const string RATE_APP_DECLINED = "RateAppDeclined";
        public const string RATE_APP_SUCCESS = "RateAppSuccess";
        public const string CURRENT_APP_BASE_FONT = "MyriadPro-Regular";
        public const string CURRENT_APP_BASE_FONT_BOLD = "MyriadPro-Black";
        public const bool TEMPLATE_HAS_SUBTITLE = true;

        /// <summary>
        /// Markers of links that the app handles itself (see ArticleHtml.HandleSpecialLinkBehavior).
        /// </summary>
        public static readonly string[] SPECIAL_BEHAVIOR_LINKS =
            { "videoLink", "mailto:", "http://", "https://", "localReference_", "imageGalleryHref" };
    }
}
