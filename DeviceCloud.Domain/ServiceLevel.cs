/*
 * Lists service tiers; Basic aliases Free (0) and Core aliases Standard (1).
 */
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain {
    public enum ServiceLevel {
        Free,
        Standard,
        Premium,
        Basic = Free,
        Core = Standard

    }
}
