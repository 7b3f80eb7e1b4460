/*
 * Builds a network DTC4000 emulator by pairing a C102 print server emulator, given the address,
 * with a DTC4000 printer engine. The base class then joins the two through a communication pipe.
 * Both parts must be set before HookPrinterToServer, which uses them. No threads run until Start
 * is called.
 */
using System;

using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrintServerEmulators;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	internal class CNetworkDTC4000: CNetworkPrinterBase
	{
        public CNetworkDTC4000(PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
            : base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
        {
            NetworkPrinterTrace.TraceInfo("NetworkDTC4000: Creating C102 Print Server Emulator Object");
            // PrintServer and PrinterEngine are implemented only explicitly, so they are set
            // through this interface view.
            IGarderioNetworkPrinterEmulatorPrivate me = this;

            // Create a print server object
            me.PrintServer = new C102PrintServer(printerInstanceInfo, ipAddress);

            NetworkPrinterTrace.TraceInfo("NetworkDTC4000: Creating Parallel DTC4000 Object");
            // Create a printer object 
            me.PrinterEngine = new DTC4000PrinterEngine(printerInfoSource, printerNumber);

            // Wire the printer object to the print server object
            HookPrinterToServer();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
	}
}
