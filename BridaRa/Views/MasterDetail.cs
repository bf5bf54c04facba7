/*
 * A static slot holding one TLMasterDetailPage; it is null until code assigns it.
 */
namespace BridaRa.Views
{
    public static class MasterDetail
    {
        public static TLMasterDetailPage Menu; 
    }
}
