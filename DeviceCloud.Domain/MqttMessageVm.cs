/*
 * MQTT message whose topic splits into device type, serial number, message type and name. It can
 * be built from a raw topic or from parts, or filled by JSON.
 */
using System;
using Newtonsoft.Json;

namespace DeviceCloud.Domain
{
  public class MqttMessageVm
  {
    public string Topic { get; set; }
    public string DeviceType { get; set; }
    public string SerialNumber { get; set; }
    public string MessageType { get; set; }
    public string MessageName { get; set; }
    public string Payload { get; set; }
    public bool IsRetained { get; set; }
    public int QoS { get; set; }

    [JsonConstructor]
    public MqttMessageVm()
    {
    }

    public MqttMessageVm(string topic, string payload)
    {
      // For example, mflx/A1/cmd/Run gives device type mflx, serial A1, type cmd and name Run; any
      // other part count throws.
      var parts = topic.Split('/');
      if (parts.Length != 4)
        throw new ArgumentException("Invalid topic format; should have four parts: " + topic);

      DeviceType = parts[0];
      SerialNumber = parts[1];
      MessageType = parts[2];
      MessageName = parts[3];
      Topic = topic;
      Payload = payload;
    }

    public MqttMessageVm(string deviceType, string serialNumber, 
      string messageType, string messageName, string payload)
    {
      DeviceType = deviceType;
      SerialNumber = serialNumber;
      MessageType = messageType;
      MessageName = messageName;
      Payload = payload;
      // The topic prefix is fixed as mflx; deviceType only fills the DeviceType property.
      Topic = "mflx/" + serialNumber + "/" + messageType + "/" + messageName;
    }
  }
}
