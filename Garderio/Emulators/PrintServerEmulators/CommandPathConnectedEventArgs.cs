/*
 * Carries the CCommandConnection that raised Connected, which the manager's handler adds to its
 * live-connection list and queues as a connect incident.
 */
using System;

namespace Garderio.Emulators.PrintServerEmulators
{
        public class CommandPathConnectedEventArgs : EventArgs
        {
                private CCommandConnection m_commandConnection;

                public CommandPathConnectedEventArgs(CCommandConnection theCommandConnection)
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
