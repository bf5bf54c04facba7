/*
 * One comment in an alarm thread: author, creation time and text.
 */
using System;

namespace DeviceCloud.Domain
{
  public class AlarmCommentThreadItemVm
  {
    public string Author { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Content { get; set; }
  }
}
