// Stand-in for ble.net (nexus.protocols.ble): the result of a connection attempt.
namespace nexus.protocols.ble
{
    public struct BleDeviceConnection
    {
        public BleDeviceConnection(ConnectionResult connectionResult, IBleGattServerConnection gattServer)
        {
            ConnectionResult = connectionResult;
            GattServer = gattServer;
        }

        public ConnectionResult ConnectionResult { get; }

        /// <summary>The remote GATT server, or null if the attempt failed.</summary>
        public IBleGattServerConnection GattServer { get; }
    }

    public enum ConnectionResult
    {
        Success,
        DeviceNotFound
    }

    public static class BleDeviceConnectionExtensions
    {
        public static bool IsSuccessful(this BleDeviceConnection connection)
        {
            return connection.ConnectionResult == ConnectionResult.Success;
        }
    }
}
