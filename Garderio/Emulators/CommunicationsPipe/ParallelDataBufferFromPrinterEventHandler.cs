/*
 * Handler signature for parallel data buffers arriving from the printer.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void ParallelDataBufferFromPrinterEventHandler(object sender,
														      ParallelDataBufferFromPrinterEventArgs dataBufferFromPrinterArgs);
}
