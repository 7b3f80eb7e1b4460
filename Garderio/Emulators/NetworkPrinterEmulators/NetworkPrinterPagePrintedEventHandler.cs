/*
 * Handler signature for the page-printed event raised by network printer emulators.
 */
namespace Garderio.Emulators.NetworkPrinterEmulators
{
	public delegate void NetworkPrinterPagePrintedEventHandler(object sender, NetworkPrinterPagePrintedEventArgs e);	
}
