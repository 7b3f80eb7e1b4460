/*
 * Builds a network DTC4500 emulator by pairing a C102 print server emulator, given the address,
 * with a DTC4500 printer engine. The base class then joins the two through a communication pipe.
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
	internal class CNetworkDTC4500: CNetworkPrinterBase
	{
        public CNetworkDTC4500(PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
            : base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
        {
            NetworkPrinterTrace.TraceInfo("NetworkDTC4500: Creating DTC4500 Print Server Emulator Object");
            // PrintServer and PrinterEngine are implemented only explicitly, so they are set
            // through this interface view.
            IGarderioNetworkPrinterEmulatorPrivate me = this;

            // Create a print server object
            me.PrintServer = new C102PrintServer(printerInstanceInfo, ipAddress);

            NetworkPrinterTrace.TraceInfo("NetworkDTC4500: Creating Parallel FCP2020 Object");
            // Create a printer object 
            me.PrinterEngine = new DTC4500PrinterEngine(printerInfoSource, printerNumber);

            // Wire the printer object to the print server object
            HookPrinterToServer();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
	}
}
