/*
 * Lists SMS message kinds: subscribe, unsubscribe, help, or unrecognized input.
 */
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
    public enum SmsMessageType { Subscribe, Unsubscribe, Help, InputUnrecognized }
}
