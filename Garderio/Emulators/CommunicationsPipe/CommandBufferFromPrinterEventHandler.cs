/*
 * Handler signature for command buffers arriving from the printer.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void CommandBufferFromPrinterEventHandler(object sender,
														      CommandBufferFromPrinterEventArgs commandBufferFromPrinterArgs);
}
