/*
 * Lists the source user interfaces; DataHistorianLogRowVm parses these by member name.
 */
namespace DeviceCloud.Domain {
    public enum UiType {
        BridaRa,
        MasterflexLive,
        CpLive
    }
}
