/*
 * Fixed English texts for the map screens. Some end in a space so they can be joined to other
 * text, and DMUExplaination1 and DMUExplaination2 read as one sentence with text placed between
 * them.
 */
namespace DALRENEX
{
    public static class ResourcesString
    {
        public const string MapLoading = "Loading map...";
        public const string OfflineMapLoading = "Loading offline map...";
        public const string ConnectionProblems = "The map could not be loaded. ";
        public const string ComeBackLater = "Please come back later.";
        public const string NoConnection = "No Connection";
        public const string SelectLocation = "Please tap the map where you harvested your animal. ";
        public const string DMUExplaination1 = "The shaded areas are the management units for ";
        public const string DMUExplaination2 = ".";
    }
}
