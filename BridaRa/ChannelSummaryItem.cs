/*
 * Data item that pairs channel and summary names with two ColorString readings.
 */
using BridaRa.Models;

namespace BridaRa
{
	public class ChannelSummaryItem
	{
		public string ChannelName { get; set; }
		public ColorString Reading24 { get; set; }
		public ColorString Reading30 { get; set; }
		public string SummaryName { get; set; }

		/// <summary>
		/// Both readings start as new ColorString instances rather than null.
		/// </summary>
		public ChannelSummaryItem()
		{
			this.Reading24 = new ColorString();
			this.Reading30 = new ColorString();
		}
	}
}
