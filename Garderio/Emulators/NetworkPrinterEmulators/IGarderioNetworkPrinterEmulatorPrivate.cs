/*
 * Internal contract for one network printer emulator: communication pipe, print server and printer
 * engine, the step that links server and engine, and the body that the wrapper's own thread runs.
 */
using System;
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrintServerEmulators;
using Garderio.Emulators.PrinterEmulators;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	interface IGarderioNetworkPrinterEmulatorPrivate : IPrintJobListener, IPrinterEmulatorProcessingPublic, IDisposable
	{
		ICommunicationPipePublic CommunicationPipe { get; set; }

		IPrintServerPublic PrintServer { get; set; }

		void HookPrinterToServer();

		void ThreadStartHandler();

		IPrinterEmulatorPublic PrinterEngine { get; set; }

		new event NetworkPrinterPagePrintedEventHandler NetworkPrinterPagePrinted;
	}
}
