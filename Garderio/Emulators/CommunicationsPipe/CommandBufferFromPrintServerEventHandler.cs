/*
 * Handler signature for command buffers arriving from the print server.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void CommandBufferFromPrintServerEventHandler(object sender,
														         CommandBufferFromPrintServerEventArgs e);
}
