/*
 * Internal contract for one raw connection. It links the print server and session, and carries
 * thread and naming data. It also has Start, Stop and ThreadStartHandler, and the events raised
 * when the raw path connects and disconnects.
 */
using System;
using System.Threading;

namespace Garderio.Emulators.PrintServerEmulators
{
    /// <summary>
    /// Summary description for IRawConnectionPrivate.
    /// </summary>
    internal interface IRawConnectionPrivate:				IDisposable
    {
        /// <summary>
        /// CRawConnection uses this for every received packet, so it must be set before data
        /// arrives.
        /// </summary>
        IPrintServerPrivate					PrintServer
        {
            get;
            set;
        }

        Thread							            ThreadObject
        {
            get;
            set;
        }

        String							            ThreadName
        {
            get;
            set;
        }

        String							            EndPointName
        {
            get;
            set;
        }

        byte [] LastNibbleExchangeResponse
        {
            get;
            set;
        }

        /// <summary>
        /// CRawConnection's setter accepts only an IPrintServerSessionInternal or null.
        /// </summary>
        IPrintServerSessionPrivate PrintServerSession
        {
            get;
            set;
        }

        void ThreadStartHandler();
        void Start(Thread thread);
        void Stop();
        event CRawConnection.RawPathConnectedEventHandler RawPathConnected;
        event CRawConnection.RawPathDisconnectedEventHandler RawPathDisconnected;
    }
}
