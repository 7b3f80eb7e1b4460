/*
 * Public view of a network printer emulator: the same pipe, engine and print server properties and
 * page-printed event, without the linking step or thread body.
 */
using System;
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrintServerEmulators;
using Garderio.Emulators.PrinterEmulators;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	public interface IGarderioNetworkPrinterEmulatorPublic : IPrintJobListener, IPrinterEmulatorProcessingPublic, IDisposable
	{
		ICommunicationPipePublic CommunicationPipe { get; set; }

		IPrinterEmulatorPublic PrinterEngine { get; set; }

		IPrintServerPublic PrintServer { get; set; }

		new event NetworkPrinterPagePrintedEventHandler NetworkPrinterPagePrinted;
	}
}
