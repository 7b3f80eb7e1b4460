/*
 * Signature of the event raised with print-server commands for the printer.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void CommandBufferToPrinterEventHandler(object sender,
														    CommandBufferToPrinterEventArgs commandBufferToPrinterArgs);
}
