/*
 * Builds a network HDP5000 emulator from a C102 print server emulator and an HDP5000 printer
 * engine, which the base class joins through a communication pipe. The two constructors differ
 * only in whether an address is passed on to the base and the print server. Each sets both parts
 * before HookPrinterToServer, which uses them, and leaves thread start to Start.
 */
using System;

using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrintServerEmulators;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	internal class CNetworkHDP5000: CNetworkPrinterBase
	{
        /// <summary>
        /// In this form the print server is created from the configuration alone, and the base gets
        /// no address.
        /// </summary>
        public CNetworkHDP5000(PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber)
            : base(printerInstanceInfo, printerInfoSource, printerNumber)
        {
            NetworkPrinterTrace.TraceInfo("NetworkHDP5000: Creating HDP5000 Print Server Emulator Object");
            IGarderioNetworkPrinterEmulatorPrivate me = this;

            // Create a print server object
            me.PrintServer = new C102PrintServer(printerInstanceInfo);

            NetworkPrinterTrace.TraceInfo("NetworkHDP5000: Creating Parallel HDP5000 Object");
            // Create a printer object 
            me.PrinterEngine = new HDP5000PrinterEngine(printerInfoSource, printerNumber);

            // Wire the printer object to the print server object
            HookPrinterToServer();
        }

        /// <summary>
        /// Same steps as the constructor above, with the address handed to both the base and the
        /// print server.
        /// </summary>
        public CNetworkHDP5000(PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
            : base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
        {
            NetworkPrinterTrace.TraceInfo("NetworkHDP5000: Creating HDP5000 Print Server Emulator Object");
            IGarderioNetworkPrinterEmulatorPrivate me = this;

            // Create a print server object
            me.PrintServer = new C102PrintServer(printerInstanceInfo, ipAddress);

            NetworkPrinterTrace.TraceInfo("NetworkHDP5000: Creating Parallel HDP5000 Object");
            // Create a printer object 
            me.PrinterEngine = new HDP5000PrinterEngine(printerInfoSource, printerNumber);

            // Wire the printer object to the print server object
            HookPrinterToServer();
        }

        /// <summary>
        /// Adds no cleanup of its own; the base tears down threads, parts and event subscribers.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
	}
}
