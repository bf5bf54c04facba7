/*
 * Names the known partners, plus Unknown as a third value.
 */
namespace DeviceCloud.Domain
{
    public enum PartnerIdents { DrasaLio, ThermoFisher, Unknown }
}
