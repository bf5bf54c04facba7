using DeviceCloud.Domain;
using Newtonsoft.Json;
using Xunit;

namespace BridaRa.Tests
{
    public class AlarmStateTests
    {
        [Fact]
        public void AlarmState_RoundTripsThroughDeviceAlarmEventType()
        {
            var sent = new DeviceAlarmVm { EventType = (int)AlarmState.CrossedHigh };
            var received = JsonConvert.DeserializeObject<DeviceAlarmVm>(JsonConvert.SerializeObject(sent));
            Assert.Equal(AlarmState.CrossedHigh, (AlarmState)received.EventType);
        }
    }
}
