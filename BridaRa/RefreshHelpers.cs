/*
 * Static flags shared across the app; each starts false and keeps its value until reassigned.
 */
namespace BridaRa
{
    public static class RefreshHelpers
    {
       public static bool ComingFromCommentsScreen;
       public static bool NeedToRefreshHistoryScreen;
        public static bool NeedToRefreshUsersList;
       public static bool NeedToRefreshLocationsList;
    }
}
