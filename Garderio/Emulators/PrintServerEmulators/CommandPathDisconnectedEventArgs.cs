/*
 * Carries the CCommandConnection that raised Disconnected; the manager removes it from its live
 * list and queues it so the polling thread can join and dispose it.
 */
using System;

namespace Garderio.Emulators.PrintServerEmulators
{
        public class CommandPathDisconnectedEventArgs : EventArgs
        {
                private CCommandConnection m_commandConnection;

                public CommandPathDisconnectedEventArgs(CCommandConnection theCommandConnection)
                {
                        m_commandConnection = theCommandConnection;
                }

                /// <summary>
                /// Set once in the constructor; there is no setter.
                /// </summary>
                public CCommandConnection TheCommandConnection
                {
                        get
                        {
                                return m_commandConnection;
                        }
                }
        } //end class
}
