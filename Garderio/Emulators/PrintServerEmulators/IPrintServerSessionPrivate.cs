/*
 * Internal contract for one print session. It links the command and data connections and the print
 * server, and holds the queue position, status, cancel flag and received buffers. Its signals and
 * handlers report data-path and command-path activity.
 */
using System;
using System.Collections;
using System.Threading;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// IPrintServerSessionPrivate interface
	/// </summary>
	internal interface IPrintServerSessionPrivate : IDisposable
	{
		IDataConnectionInternal DataConnection
		{
			get;
			set;
		}
		ICommandConnectionInternal CommandConnection
		{
			get;
			set;
		}
		IPrintServerPrivate PrintServer
		{
			get;
			set;
		}
		UInt16 SessionId
		{
			get;
			set;
		}
		/// <summary>
		/// CSessionQueue sets 0 for the active session and 1 upward for sessions waiting in order.
		/// </summary>
		UInt16 QueuePosition
		{
			get;
			set;
		}
		PrintServerSessionStatusType SessionStatus
		{
			get;
			set;
		}
		Boolean AsyncLpqInfo
		{
			get;
			set;
		}
		Boolean WasCanceled
		{
			get;
			set;
		}
		ArrayList Buffers
		{
			get;
			set;
		}
		Boolean NoSendSyslog
		{
			get;
			set;
		}
		AutoResetEvent DataPathPacketSeenSignal
		{
			get;
			set;
		}
		/// <summary>
		/// CSessionQueue polls this in one-second slices and treats its signal as the end of the
		/// job data.
		/// </summary>
		AutoResetEvent DataPathDisconnectedSignal
		{
			get;set;
		}
		/// <summary>
		/// CSessionQueue waits up to 30 seconds on this before taking the next session.
		/// </summary>
		AutoResetEvent CommandPathDisconnectedSignal
		{
			get;set;
		}
		void DataPacketReceivedEventHandler(object sender, DataPacketFromPortMonitorEventArgs dataPathPacketReceivedArgs);
		void DataPathDisconnectedEventHandler(object sender, DataPathDisconnectedEventArgs evDataPathDisconnected);
		void CommandPathDisconnectedEventHandler(object sender, CommandPathDisconnectedEventArgs evCommandPathDisconnected);
		event PrintServerSessionStatusChangedEventHandler		PrintServerSessionStatusChanged;
        event PrintServerQueuePositionChangedEventHandler         QueuePositionChanged;
	}
}
