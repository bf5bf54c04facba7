using System;
using System.Linq;

namespace BridaRa.ViewModels
{
	public class QRDeviceViewModel
	{
		/// <summary>
		/// Tries to create an instance of the <see cref="QRDeviceViewModel"/> class. Returns true and the instance, if successful. False and null, if not.
		/// </summary>
		/// <param name="qrText">The qrText in the form of "856953; 23QL20; 7/1/2019; TL60001-L3 CBGE CHN3"</param>
		public static bool TryCreateFromQRText(string qrText, out QRDeviceViewModel qrDevice)
		{
			try
			{
				var splits = qrText.Split(';').Select(text => text.Trim()).ToList();

				var serialNumber = splits[0];
				var deviceKey = splits[1];

				var dateSplits = splits[2].Split('/').Select(text => text.Trim()).ToList();

				var month = int.Parse(dateSplits[0]);
				var day = int.Parse(dateSplits[1]);
				var year = int.Parse(dateSplits[2]);

				var model = splits[3];

				qrDevice = new QRDeviceViewModel(serialNumber, deviceKey, new DateTime(year, month, day), model);
				return true;
			}
			catch(Exception)
			{
				qrDevice = null;
				return false;
			}
		}

		public string SerialNumber { get; }

		public string DeviceKey { get; }

		public DateTime Date { get; }

		public string ModelName { get; }

		public QRDeviceViewModel(string serialNumber, string deviceKey, DateTime date, string modelName)
		{
			SerialNumber = serialNumber;
			DeviceKey = deviceKey;
			Date = date;
			ModelName = modelName;
		}
	}
}
