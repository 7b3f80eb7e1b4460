/*
 * Public contract for the raw connection manager: thread control and the port it serves.
 */
using System;
using System.Threading;
using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
    /// <summary>
    /// Summary description for IRawConnectionManagerPrivate.
    /// </summary>
    public interface IRawConnectionManagerPrivate : IDisposable
    {
        Thread Thread
        {
            get;
            set;
        }

        int PortNumber
        {
            get;
        }

        void Start(Thread thread);
        void Stop();
        void ThreadStartHandler();
    }
}
