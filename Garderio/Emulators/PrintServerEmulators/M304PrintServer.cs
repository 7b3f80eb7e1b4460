/*
 * Sets up the M304 print server emulator by reusing the shared base server and swapping in its own
 * command connection manager. CreateSubObjects installs that manager on the private interface
 * first and then lets the base class build the rest.
 */
using System.Net.Sockets;
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrintServerEmulators
{
    public class M304PrintServer : CPrintServerBase
    {
        /// <summary>
        /// define the construction for this specific print server type
        /// </summary>
        /// <param name="printerInstanceInfo"></param>
        public M304PrintServer(PrinterInstanceConfig printerInstanceInfo)
            : base (printerInstanceInfo)
        {
            PrintServerTrace.TraceInfo("M304PrintServer: Print Server Emulator created");
        }

        public M304PrintServer(PrinterInstanceConfig printerInstanceInfo, string ipAddress)
            :base(printerInstanceInfo, ipAddress)
        {
            PrintServerTrace.TraceInfo("M304PrintServer: Print Server Emulator created");
        }


        public override void CreateSubObjects()
        {
            //sub clases may require different types of command connection manager
            IPrintServerPrivate iSelf = this;
            // The command path listens two ports above the configured printer port, so a
            // PortNumber of 9100 gives 9102. The manager is assigned before
            // base.CreateSubObjects() runs, so it is already in place when that call executes.
            iSelf.CommandConnectionManager = new M304CommandConnectionManager(CommandPathObjectCreationHandler, PrinterInstanceInfo.PortNumber + 2, this, IpAddress);
            base.CreateSubObjects();
        }
    }


    /// <summary>
    /// Adds no behaviour of its own and only forwards every constructor argument to the base
    /// manager.
    /// </summary>
    class M304CommandConnectionManager : CCommandConnectionManagerBase
    {
        public M304CommandConnectionManager(CCommandConnectionManagerBase.CommandPathObjectCreationDelegate del, int portNumber, IPrintServerInternal printServer, string ipAddress)
            : base(del, portNumber, printServer, ipAddress)
        {
        }

    }
}
