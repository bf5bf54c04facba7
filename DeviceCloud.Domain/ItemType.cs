/*
 * Lists the kinds of item a history entry can name. DataHistorianLogRowVm parses them by name, so
 * renaming a member breaks stored names, and inserting one renumbers every later member.
 */
namespace DeviceCloud.Domain {
    public enum ItemType {
        UserVm,
        LocationVm,
        UserPreferenceVm,
        DeviceVm,
        DeviceSummaryVm,
        DeviceDetailVm,
        DeviceSettingVm,
        DeviceModelVm,
        ChannelStateVm,
        ChannelDetailVm,
        ChannelSpecificationVm,
        AccountVm,
        PumpDeviceDocVm,
        MelvavelDeviceDocVm,
        MelvavelMethodDocVm,
        AccessoryVm,
        CellChangerProperties,
        TurretState,
        StandardCurveModelVm,
        ReadingVm,
        EquationVm,
        MelvavelResultVm,
        PumpProgramDocVm
    }
}
