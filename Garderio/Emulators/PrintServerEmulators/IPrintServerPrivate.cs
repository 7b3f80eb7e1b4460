/*
 * Internal contract of the print server. It holds its settings and communication pipe, the
 * connection managers and session queue it creates, and the session being printed. It also has the
 * events that carry port-monitor packets and finished jobs.
 */
using System;

using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
    internal interface IPrintServerPrivate : IDisposable
    {
        bool SupportRaw
        {
            get;
            set;
        }
        int JobDataTimeout
        {
            get;
            set;

        }

        ICommunicationPipePublic CommunicationPipe
        {
            get;
            set;
        }
        
        event DataPacketFromPortMonitorEventHandler		DataPacketFromPortMonitor;
        /// <summary>
        /// CRawConnection calls this once for every packet it drains; CSessionQueue routes
        /// DataPacketFromPortMonitor to the active session.
        /// </summary>
        void FireDataPacketFromPortMonitor(DataPacketFromPortMonitorEventArgs evDataPacket);

        /// <summary>
        /// CSessionQueue calls this after the data path closes, passing the session's buffers.
        /// </summary>
        void FirePrintServerJobComplete(PrintServerJobCompleteEventArgs evJobReceived);

        void CreateSubObjects();
        /// <summary>
        /// CSessionQueue sets this when a session starts printing and sets it back to null when the
        /// session is finished.
        /// </summary>
        IPrintServerSessionInternal ActiveSession
        {
            get;
            set;
        }
        ICommandConnectionManagerInternal CommandConnectionManager
        {
            get;
            set;
        }
        IDataConnectionManagerInternal DataConnectionManager
        {
            get;
            set;
        }
        IRawConnectionManagerInternal	RawConnectionManager
        {
            get;
            set;
        }
        ISessionQueueInternal SessionQueue
        {
            get;
            set;
        }
        bool CancelJobWasSeen
        {
            get;
            set;
        }
        int MaxConnections
        {
            get;
            set;
        }
        PrinterInstanceConfig PrinterInstanceInfo
        {
            get;
        }

        void CommandPathSessionBoundEventHandler(object sender, CCommandConnection.SessionBoundEventArgs evCommandPathConnected);
    }
}
