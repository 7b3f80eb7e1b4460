/*
 * Internal contract for one command connection. It carries the session id, links to its data
 * connection, session and print server, and two LPQ signals. It also has thread control and the
 * events and handlers that pass command buffers and session state between the pipe and the
 * session.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// Summary description for ICommandConnectionPrivate.
	/// </summary>
	internal interface ICommandConnectionPrivate : IDisposable
	{
		System.UInt16 SessionId
		{
			get;
			set;
		}
		String ThreadName
		{
			get;
			set;
		}
		IDataConnectionPrivate DataConnection
		{
			get;
			set;
		}
		IPrintServerSessionPrivate Session
		{
			get;
			set;
		}
		IPrintServerPrivate	PrintServer
		{
			get;
			set;
		}
		System.Threading.Thread ThreadObject
		{
			get;
			set;
		}
		/// <summary>
		/// CSessionQueue resets this signal before each closing and result status change, then
		/// waits up to 10 seconds for it.
		/// </summary>
		AutoResetEvent LpqTransmitedSignal
		{
			get;
			set;
		}
		AutoResetEvent LpqStatusNeededSignal
		{
			get;
			set;
		}
		String EndPointName
		{
			set;get;
		}

		void ThreadStartHandler();
		void Start(System.Threading.Thread thread);
		void Stop();
		void Disconnect();
		event Garderio.Emulators.CommunicationsPipe.CommandBufferFromPrintServerEventHandler CommandBufferFromPrintServer;
		event CCommandConnection.CommandPathSessionBoundEventHandler	CommandPathSessionBound;
		event CommandPathConnectedEventHandler  Connected;
		event CommandPathDisconnectedEventHandler  Disconnected;
		void CommandBufferToPrintServerEventHandler(object sender, Garderio.Emulators.CommunicationsPipe.CommandBufferToPrintServerEventArgs commandBufferToPrintServerArgs);
		void QueuePositionChangedEventHandler(
			object sender,
			PrintServerQueuePositionChangedEventArgs evQueuePositionChanged);
		/// <summary>
		/// CSessionQueue subscribes this to the active session's status event for the length of the
		/// job.
		/// </summary>
		void PrintServerSessionStatusChangedEventHandler(object sender, PrintServerSessionStatusChangedEventArgs evStateChanged);
	}
}
