/*
 * Handler signature for data buffers arriving from the print server.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void DataBufferFromPrintServerEventHandler(object sender,
														      DataBufferFromPrintServerEventArgs e);
}
