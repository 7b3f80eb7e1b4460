/*
 * Signature of the event raised with print-server data for the printer.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void ParallelDataBufferToPrinterEventHandler(object sender,
														    ParallelDataBufferToPrinterEventArgs e);
}
