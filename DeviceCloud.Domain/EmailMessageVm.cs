/*
 * Outgoing email: sender, subject, HTML and text bodies, and any sequence of recipient addresses.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class EmailMessageVm
  {
    public string From { get; set; }
    public string Subject { get; set; }
    public string BodyHtml { get; set; }
    public string BodyText { get; set; }

    public IEnumerable<string> ToAddresses { get; set; }
  }
}
