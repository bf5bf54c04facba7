/*
 * Base for view models: a long Id plus audit fields that the change comparison skips.
 */
using DeviceCloud.Domain.Attributes;
using System;

namespace DeviceCloud.Domain
{
    public abstract class ViewModelBase
    {
        /// <summary>
        /// A new object's Id defaults to 0, which equals InvalidId until an id is assigned.
        /// </summary>
        public const long InvalidId = 0L;
        public long Id { get; set; }
        [Skippable]
        public DateTime? CreatedAt { get; set; }
        [Skippable]
        public string CreatedBy { get; set; }
        [Skippable]
        public DateTime? ModifiedAt { get; set; }
        [Skippable]
        public string ModifiedBy { get; set; }
    }
}
