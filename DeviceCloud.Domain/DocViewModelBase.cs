/*
 * Base for stored documents: a string id plus creation and change audit fields.
 */
using System;

using DeviceCloud.Domain.Attributes;

using Newtonsoft.Json;

namespace DeviceCloud.Domain
{
  public abstract class DocViewModelBase
  {
    /// <summary>
    /// Json.NET serializes this as lowercase id rather than Id.
    /// </summary>
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }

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
