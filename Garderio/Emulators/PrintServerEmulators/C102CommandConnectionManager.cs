// *******************************************************************
//
//  C102CommandConnectionManager:
//
//              Derived from CCommandConnectionManagerBase - creates the thread, assigns the IPAddressAndPort,
//                  starts listening for connect requests, and spins a connection upon command connection
//                  requests
//

using System.ComponentModel;
using System.Net.Sockets;
using System.Text;  //for ASCIIEncoding

//for Win32Exception and other system calls


namespace Garderio.Emulators.PrintServerEmulators
{
        internal class C102CommandConnectionManager : CCommandConnectionManagerBase
        {
                /// <summary>
                /// Adds no behaviour of its own: every argument goes unchanged to the base
                /// constructor, so all listening and connection handling comes from
                /// CCommandConnectionManagerBase.
                /// </summary>
                public C102CommandConnectionManager(CommandPathObjectCreationDelegate del, int portNumber, IPrintServerInternal printServer, string ipAddress)
                : base(del, portNumber, printServer, ipAddress)
                {}
        } //class
}
