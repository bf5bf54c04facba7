/*
 * Maps pump commands to and from MQTT. CommandToMqttMessage looks up the command name by enum
 * value and rewrites the payload, and GetCommandEnum turns a received name and payload back into
 * the enum. dispmode messages carry the mode as payload 0, 1 or 2.
 */
using System;

namespace DeviceCloud.Domain
{
  public class PumpCommand
  {
    /// <summary>
    /// Indexed by the enum's integer value, so its order must follow the enum order; a value past
    /// the end throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] Commands = 
    {"Run", "Pause", "StopResetDisp", "Remote", "Local", "ClearCumVol", "CW", "CCW",
      "DispMode", "DispMode", "DispMode",
      "TubeSize", "FlowUnits", "FlowRate", "DispVol", "DispOnSec", "DispOffSec", "BatchCntTot","UTC", "Timestamp", "NeedInfo"};

    public PumpCommandType Command { get; set; }

    public string SerialNumber { get; set; }

    public string Payload { get; set; }

    private static string GetCommandString(PumpCommandType cmdtype)
    {
      return Commands[(int) cmdtype];
    }

    public static MqttMessageVm CommandToMqttMessage(PumpCommand cmd)
    {
      var cmdStr = GetCommandString(cmd.Command);
      var payload = TranslatePayload(cmd.Command, cmd.Payload);
      return new MqttMessageVm("mflx", cmd.SerialNumber, 
        "cmd", cmdStr, payload);
    }

    /// <summary>
    /// ContDisp, TimeDisp and VolDisp become payloads 0, 1 and 2; every other command keeps its
    /// payload unchanged.
    /// </summary>
    public static string TranslatePayload(PumpCommandType cmdType, string payload)
    {
      switch (cmdType)
      {
        case PumpCommandType.ContDisp:
          return "0";
        case PumpCommandType.TimeDisp:
          return "1";
        case PumpCommandType.VolDisp:
          return "2";
        default:
          return payload;
      }
    }

    public static PumpCommandType GetCommandEnum(string commandName, string payload)
    {
      // Matches dispmode in any letter case, then picks the mode from the trimmed payload, so
      // DispMode with payload " 1 " gives TimeDisp.
      if (commandName.ToLower() == "dispmode")
      {
        if (payload == null)
          throw new ArgumentException("Null payload for dispmode command");

        switch (payload.Trim())
        {
          case "0":
            return PumpCommandType.ContDisp;
          case "1":
            return PumpCommandType.TimeDisp;
          case "2":
            return PumpCommandType.VolDisp;
        }
        throw new ArgumentException("Unknown disp mode payload: " + payload);
      }

      PumpCommandType result;
      if (Enum.TryParse(commandName, out result)) return result;

      int intVal;
      if (Int32.TryParse(commandName, out intVal))
        return (PumpCommandType)intVal;

      throw new ArgumentException("Invalid enum name provided: " + commandName);
    }
  }
}
