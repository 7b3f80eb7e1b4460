/*
 * Signature of the event raised with printer commands for the print server.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	public delegate void CommandBufferToPrintServerEventHandler(object sender,
														       CommandBufferToPrintServerEventArgs commandBufferToPrintServerArgs);
}
