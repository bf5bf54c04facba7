/*
 * States whether an x axis holds DateTime or double values.
 */
namespace DeviceCloud.Domain
{
    public enum XAxisType {DateTime, Double};
}
