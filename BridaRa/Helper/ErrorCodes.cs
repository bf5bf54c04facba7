/*
 * Holds one static error code string for comparison elsewhere.
 */
namespace BridaRa.Helper
{
    public static class ErrorCodes
    {
        public static string InvalidLogin = "invalid_grant";
    }
}
