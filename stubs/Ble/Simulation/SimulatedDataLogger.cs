// Stand-in for a BridaRa Bluetooth data logger (the device): a humidity/temperature logger that keeps the
// clock and configuration written to it, logs its own readings at its interval and dumps them as a trip.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ble
{
    /// <summary>
    /// The simulated logger. Protocol (service 4aeab230: characteristic 4aeab231 data notify, 4aeab232
    /// command/config write+notify+read; service 4aeab240: characteristic 4aeab241 device info read):
    /// 80 31 0B CC answers the 15-byte config block on 4aeab232; 40 yyyy MM dd hh mm 00 CC sets the clock;
    /// a 16-byte block ending CC becomes the config and starts a new trip; 80 31 0A CC dumps the trip on
    /// 4aeab231 as 0x03 (run time), 0x00 (newest reading), 0x01 (4 readings, newest first), 0x02 (alarms),
    /// 0x04 (end); 80 31 0C CC stops a dump. Multi-byte values are high byte first, readings in tenths.
    /// </summary>
    public class SimulatedDataLogger
    {
        internal static readonly Guid DataServiceId = new Guid("4aeab230-9aa6-4ca8-9329-1154c1d88d51");
        internal static readonly Guid DataCharacteristicId = new Guid("4aeab231-9aa6-4ca8-9329-1154c1d88d51");
        internal static readonly Guid CommandCharacteristicId = new Guid("4aeab232-9aa6-4ca8-9329-1154c1d88d51");
        internal static readonly Guid InfoServiceId = new Guid("4aeab240-9aa6-4ca8-9329-1154c1d88d51");
        internal static readonly Guid InfoCharacteristicId = new Guid("4aeab241-9aa6-4ca8-9329-1154c1d88d51");

        /// <summary>A CC6537 logger: two channels, humidity (first) and temperature (second).</summary>
        private const int SerialNumber = 6537001;
        private const int ChannelCount = 2;
        private const byte Battery = 87;

        /// <summary>Readings the memory holds; alarm events are counted in one byte.</summary>
        private const int Capacity = 16000;
        private const int AlarmCapacity = 255;

        private readonly object _lock = new object();
        private readonly List<LoggedReading> _readings = new List<LoggedReading>();
        private readonly List<LoggedAlarm> _alarms = new List<LoggedAlarm>();
        private readonly bool[] _inAlarm = new bool[2];
        private readonly int[] _minutesInAlarm = new int[2];
        private byte[] _config;
        private DateTime _clockSetTo;
        private DateTime _clockSetAt;
        private DateTime? _startAt;
        private DateTime _nextReading;
        private bool _stopped;
        private bool _alarmsWrapped;
        private bool _stopDump;

        /// <summary>
        /// A logger that was configured (immediate start, wrap when full, Celsius, alarms on, never stop,
        /// 15 minute interval, humidity 30-55 %, temperature 15-25 °C) and has logged 49 readings up to now.
        /// </summary>
        public SimulatedDataLogger()
        {
            var serial = BitConverter.GetBytes(SerialNumber);
            Address = new byte[] { 0xC0, 0x65, serial[3], serial[2], serial[1], serial[0] };
            DeviceId = new Guid(SerialNumber, 0x6537, 0, new byte[8]);

            _config = new byte[15];
            _config[0] = 0x18;
            _config[6] = 15;
            PutShort(_config, 7, 300);
            PutShort(_config, 9, 550);
            PutShort(_config, 11, 150);
            PutShort(_config, 13, 250);

            _clockSetTo = DateTime.Now;
            _clockSetAt = _clockSetTo;
            StartTrip(Minute(_clockSetTo).AddMinutes(-48 * 15));
        }

        internal string Name => "Logger " + SerialNumber;

        internal byte[] Address { get; }

        internal Guid DeviceId { get; }

        /// <summary>The logger's own clock: the time last written to it, running on since.</summary>
        private DateTime Clock => _clockSetTo + (DateTime.Now - _clockSetAt);

        /// <summary>The 15-byte configuration block as last written.</summary>
        public byte[] Configuration
        {
            get { lock (_lock) return (byte[])_config.Clone(); }
        }

        public IReadOnlyList<LoggedReading> Readings
        {
            get { lock (_lock) { CatchUp(); return _readings.ToList(); } }
        }

        public IReadOnlyList<LoggedAlarm> Alarms
        {
            get { lock (_lock) { CatchUp(); return _alarms.ToList(); } }
        }

        /// <summary>Raised with the characteristic and value the logger notifies.</summary>
        internal event Action<Guid, byte[]> Notified;

        internal byte[] Read(Guid service, Guid characteristic)
        {
            lock (_lock)
            {
                if (service == InfoServiceId && characteristic == InfoCharacteristicId)
                {
                    var now = Clock;
                    var info = new byte[10];
                    PutShort(info, 0, Humidity(now));
                    PutShort(info, 2, Temperature(now));
                    info[4] = Battery;
                    var serial = BitConverter.GetBytes(SerialNumber);
                    info[5] = serial[3];
                    info[6] = serial[2];
                    info[7] = serial[1];
                    info[8] = serial[0];
                    info[9] = (byte)ChannelCount;
                    return info;
                }
                if (service == DataServiceId && characteristic == CommandCharacteristicId)
                {
                    return (byte[])_config.Clone();
                }
                return new byte[0];
            }
        }

        internal void Write(Guid service, Guid characteristic, byte[] data)
        {
            if (service != DataServiceId || characteristic != CommandCharacteristicId || data == null)
            {
                return;
            }

            if (data.Length == 16 && data[15] == 0xCC)
            {
                lock (_lock)
                {
                    CatchUp();
                    _config = data.Take(15).ToArray();
                    StartTrip(Minute(Clock));
                }
            }
            else if (data.Length == 9 && data[0] == 0x40 && data[8] == 0xCC)
            {
                lock (_lock)
                {
                    CatchUp();
                    _clockSetTo = new DateTime((data[1] << 8) | data[2], data[3], data[4], data[5], data[6], 0);
                    _clockSetAt = DateTime.Now;
                    if (_startAt != null && _nextReading < _clockSetTo)
                    {
                        _nextReading = NextAfter(_clockSetTo);
                    }
                }
            }
            else if (data.Length == 4 && data[0] == 0x80 && data[1] == 0x31 && data[3] == 0xCC)
            {
                switch (data[2])
                {
                    case 0x0B:
                        // The reply is notified before the write is acknowledged, so the app has
                        // decoded the configuration by the time its write completes.
                        Notified?.Invoke(CommandCharacteristicId, Configuration);
                        break;
                    case 0x0A:
                        _stopDump = false;
                        Send(BuildDump());
                        break;
                    case 0x0C:
                        _stopDump = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Notifies the dump's packets one after another, yielding in between as a radio would; after a
        /// stop request only the end packet still goes out.
        /// </summary>
        private async void Send(IList<byte[]> packets)
        {
            foreach (var packet in packets)
            {
                await Task.Yield();
                if (_stopDump && packet[0] != 0x04)
                {
                    continue;
                }
                Notified?.Invoke(DataCharacteristicId, packet);
            }
        }

        private List<byte[]> BuildDump()
        {
            lock (_lock)
            {
                CatchUp();
                // Readings go out as one 0x00 packet and whole 0x01 blocks of four, so the newest
                // 1 + 4k readings are dumped; up to three of the oldest stay behind.
                var count = _readings.Count == 0 ? 0 : 1 + (_readings.Count - 1) / 4 * 4;
                var newest = Enumerable.Reverse(_readings).Take(count).ToList();
                var packets = new List<byte[]>();

                var runTime = newest.Count > 0 && _startAt != null ? newest[0].Time - _startAt.Value : TimeSpan.Zero;
                var run = new byte[19];
                run[0] = 0x03;
                PutShort(run, 1, (short)runTime.Days);
                run[3] = (byte)runTime.Hours;
                run[4] = (byte)runTime.Minutes;
                PutAlarmTime(run, 5, TimeSpan.FromMinutes(_minutesInAlarm[0]));
                PutAlarmTime(run, 9, TimeSpan.FromMinutes(_minutesInAlarm[1]));
                run[13] = (byte)(count >> 24);
                run[14] = (byte)(count >> 16);
                run[15] = (byte)(count >> 8);
                run[16] = (byte)count;
                run[17] = (byte)(_alarmsWrapped ? 0x01 : 0x00);
                run[18] = (byte)_alarms.Count;
                packets.Add(run);

                if (newest.Count > 0)
                {
                    var first = new byte[11];
                    first[0] = 0x00;
                    PutShort(first, 1, newest[0].Humidity);
                    PutShort(first, 3, newest[0].Temperature);
                    PutTime(first, 5, newest[0].Time);
                    packets.Add(first);
                }
                for (var i = 1; i < newest.Count; i += 4)
                {
                    var block = new byte[17];
                    block[0] = 0x01;
                    for (var j = 0; j < 4; j++)
                    {
                        PutShort(block, 1 + j * 4, newest[i + j].Humidity);
                        PutShort(block, 3 + j * 4, newest[i + j].Temperature);
                    }
                    packets.Add(block);
                }
                foreach (var alarm in _alarms)
                {
                    var packet = new byte[11];
                    packet[0] = 0x02;
                    packet[1] = (byte)alarm.Channel;
                    packet[2] = alarm.Code;
                    PutShort(packet, 3, alarm.Value);
                    PutTime(packet, 5, alarm.Time);
                    packets.Add(packet);
                }
                packets.Add(new byte[] { 0x04 });
                return packets;
            }
        }

        private int StartBits => _config[0] & 0x03;
        private bool StopWhenMemoryFull => (_config[0] & 0x04) != 0;
        private bool AlarmEnabled => (_config[0] & 0x10) != 0;
        private int IntervalMinutes => _config[5] * 60 + _config[6];

        /// <summary>Writing a configuration clears the memory and begins a new trip by its start mode.</summary>
        private void StartTrip(DateTime now)
        {
            _readings.Clear();
            _alarms.Clear();
            _alarmsWrapped = false;
            _stopped = false;
            for (var ch = 0; ch < ChannelCount; ch++)
            {
                _inAlarm[ch] = false;
                _minutesInAlarm[ch] = 0;
            }

            switch (StartBits)
            {
                case 0:
                    _startAt = now;
                    break;
                case 2:
                    _startAt = now.AddDays((_config[1] << 8) | _config[2]).AddHours(_config[3]).AddMinutes(_config[4]);
                    break;
                default:
                    _startAt = null;
                    break;
            }
            if (_startAt != null)
            {
                _nextReading = _startAt.Value;
            }
        }

        /// <summary>Logs every reading due between the last one and the logger's clock.</summary>
        private void CatchUp()
        {
            if (_stopped || _startAt == null || IntervalMinutes <= 0)
            {
                return;
            }
            var now = Clock;
            while (_nextReading <= now)
            {
                if (_readings.Count >= Capacity)
                {
                    if (StopWhenMemoryFull)
                    {
                        _stopped = true;
                        return;
                    }
                    _readings.RemoveAt(0);
                }
                LogReading(_nextReading);
                _nextReading = _nextReading.AddMinutes(IntervalMinutes);
            }
        }

        private DateTime NextAfter(DateTime time)
        {
            var next = _nextReading;
            while (next < time && IntervalMinutes > 0)
            {
                next = next.AddMinutes(IntervalMinutes);
            }
            return next;
        }

        private void LogReading(DateTime time)
        {
            var reading = new LoggedReading(time, Humidity(time), Temperature(time));
            _readings.Add(reading);
            if (!AlarmEnabled)
            {
                return;
            }
            CheckLimit(0, reading.Humidity, GetShort(_config, 7), GetShort(_config, 9), 0x06, 0x09, time);
            CheckLimit(1, reading.Temperature, GetShort(_config, 11), GetShort(_config, 13), 0x02, 0x08, time);
        }

        /// <summary>One alarm event each time a channel leaves its limits; time in alarm counts every reading outside.</summary>
        private void CheckLimit(int channel, short value, short low, short high, byte belowCode, byte aboveCode,
            DateTime time)
        {
            var outside = value < low || value > high;
            if (outside)
            {
                _minutesInAlarm[channel] += IntervalMinutes;
                if (!_inAlarm[channel])
                {
                    if (_alarms.Count >= AlarmCapacity)
                    {
                        _alarms.RemoveAt(0);
                        _alarmsWrapped = true;
                    }
                    _alarms.Add(new LoggedAlarm((byte)channel, value < low ? belowCode : aboveCode, value, time));
                }
            }
            _inAlarm[channel] = outside;
        }

        /// <summary>The sensed relative humidity in tenths of a percent: 33.0 to 57.0 % over six hours.</summary>
        private static short Humidity(DateTime time)
        {
            var minutes = (time - new DateTime(2000, 1, 1)).TotalMinutes;
            return (short)Math.Round(450 + 120 * Math.Sin(2 * Math.PI * minutes / 360));
        }

        /// <summary>The sensed temperature in tenths of a degree Celsius: 18.0 to 26.0 °C over eight hours.</summary>
        private static short Temperature(DateTime time)
        {
            var minutes = (time - new DateTime(2000, 1, 1)).TotalMinutes;
            return (short)Math.Round(220 + 40 * Math.Sin(2 * Math.PI * minutes / 480 + 1));
        }

        private static DateTime Minute(DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0, time.Kind);
        }

        private static void PutShort(byte[] bytes, int index, short value)
        {
            bytes[index] = (byte)(value >> 8);
            bytes[index + 1] = (byte)value;
        }

        private static short GetShort(byte[] bytes, int index)
        {
            return (short)((bytes[index] << 8) | bytes[index + 1]);
        }

        private static void PutTime(byte[] bytes, int index, DateTime time)
        {
            PutShort(bytes, index, (short)time.Year);
            bytes[index + 2] = (byte)time.Month;
            bytes[index + 3] = (byte)time.Day;
            bytes[index + 4] = (byte)time.Hour;
            bytes[index + 5] = (byte)time.Minute;
        }

        /// <summary>Time in alarm: days low byte first (as the app reads it), then hours and minutes.</summary>
        private static void PutAlarmTime(byte[] bytes, int index, TimeSpan time)
        {
            bytes[index] = (byte)time.Days;
            bytes[index + 1] = (byte)(time.Days >> 8);
            bytes[index + 2] = (byte)time.Hours;
            bytes[index + 3] = (byte)time.Minutes;
        }
    }

    public class LoggedReading
    {
        public LoggedReading(DateTime time, short humidity, short temperature)
        {
            Time = time;
            Humidity = humidity;
            Temperature = temperature;
        }

        public DateTime Time { get; }

        /// <summary>Tenths of a percent relative humidity.</summary>
        public short Humidity { get; }

        /// <summary>Tenths of a degree Celsius.</summary>
        public short Temperature { get; }
    }

    public class LoggedAlarm
    {
        public LoggedAlarm(byte channel, byte code, short value, DateTime time)
        {
            Channel = channel;
            Code = code;
            Value = value;
            Time = time;
        }

        /// <summary>0 for the first channel, 1 for the second.</summary>
        public byte Channel { get; }

        /// <summary>0x02 temperature below, 0x08 above; 0x06 humidity below, 0x09 above.</summary>
        public byte Code { get; }

        public short Value { get; }

        public DateTime Time { get; }
    }
}
