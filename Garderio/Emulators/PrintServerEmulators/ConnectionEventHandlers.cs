/*
 * Delegate types for command-path and data-path connect and disconnect events and for packets from
 * the port monitor, each taking a sender and its own args type.
 */
namespace Garderio.Emulators.PrintServerEmulators
{
	public delegate void CommandPathConnectedEventHandler(object sender, CommandPathConnectedEventArgs e);
	public delegate void CommandPathDisconnectedEventHandler(object sender, CommandPathDisconnectedEventArgs e);
	public delegate void DataPacketFromPortMonitorEventHandler(object sender, DataPacketFromPortMonitorEventArgs e);
	public delegate void DataPathConnectedEventHandler(object sender, DataPathConnectedEventArgs e);
	public delegate void DataPathDisconnectedEventHandler(object sender, DataPathDisconnectedEventArgs e);
}
