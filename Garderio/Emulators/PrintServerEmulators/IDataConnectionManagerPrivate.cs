/*
 * Internal contract for the data connection manager: thread control, its port and a lookup of a
 * data connection by session id.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// IDataConnectionManagerPrivate
	/// </summary>
	internal interface IDataConnectionManagerPrivate : IDisposable
	{
		/// <summary>
		/// Reference to Thread
		/// </summary>
		Thread Thread
		{
			get;
			set;
		}
		IDataConnectionInternal FindDataConnection(ushort sessionId);
		int PortNumber
		{
			get;
		}
		void Start(Thread thread);
		void Stop();
		void ThreadStartHandler();
	}
}
