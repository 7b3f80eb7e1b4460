/*
 * Signature of the event raised with printer data for the print server.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void DataBufferToPrintServerEventHandler(object sender,
														    DataBufferToPrintServerEventArgs dataBufferToPrintServerArgs);
}
