/*
 * Fixed English texts for the branded product page: its title, its search label and its
 * recently-used label.
 */
namespace DalneNex.Connect.Common
{
    /// <summary>Texts of the Common pages.</summary>
    public static class Resources
    {
        public static string BrandedPageTitle => "TalleLor products";

        public static string BrandedPageSearchLabel => "Search";

        public static string BrandedPageRecentlyUsedLabel => "Recently used";
    }
}
