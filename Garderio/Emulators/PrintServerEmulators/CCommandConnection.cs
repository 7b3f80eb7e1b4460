/*
 * Runs the command path of a print server emulator over one TcpClient, using a 16-byte framed
 * request/response protocol. A dedicated thread runs ThreadStartHandler, which creates the
 * buffers, queues and signals and then MainPollingLoop; the loop runs until the socket drops, Stop
 * clears m_keepGoing, or keep-alive timing fails. Read callbacks queue raw bytes, which the loop
 * reassembles into frames and passes to HandleRequestBuffer to decode and dispatch by request type
 * and id. Most requests are answered through EncodeResponseBuffer and
 * SendCommandPathResponseBuffer. A session-bind request links this connection to a data connection
 * and its session, after which session events ask the polling thread to push LPQ status, and USB
 * vendor requests are relayed through the print server's communication pipe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// This class implements the microplex protocol over TCP to communicate command level information,
	/// which includes JOB_CLOSE messages.
	/// </summary>
	public class CCommandConnection : ICommandConnectionInternal, ICommandConnectionPublic, ICommandConnectionPrivate, IDisposable
	{
		// This code added by Dispose pattern to correctly implement the disposable pattern.
		// Dispose() calls Dispose(true)
		#region  Destructor (IDisposable) Support Methods

		~CCommandConnection()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}

		/// <summary>
		/// is_disposed makes every call after the first do nothing. disposing is true only when
		/// called from Dispose(); from the finalizer it is false, so only DisposeUnmanagedObjects
		/// runs, because managed references may already be finalized then.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!is_disposed) {
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if (disposing) {
					// Dispose managed resources.
					DisposeManagedObjects();
				}

				// Release unmanaged resources. If disposing is false, 
				// only the following code is executed.
				DisposeUnmanagedObjects();

				// Note disposing has been done.
				is_disposed = true;
			}
		}

		/// <summary>
		/// Runs the full cleanup, then suppresses the finalizer so ~CCommandConnection does not
		/// repeat it.
		/// </summary>
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose unmanaged resources.
		/// </summary>
		private void DisposeUnmanagedObjects()
		{
			// Each handle is closed and then nulled. A second pass then skips it, and code that
			// null-checks these fields treats the handle as gone, for example the read callback
			// before it sets m_readCompleteSignal.
			if ((m_writeCompleteSignal != null)) {
				m_writeCompleteSignal.Close();
				m_writeCompleteSignal = null;
			}

			if ((m_canUseBeginReadSignal != null)) {
				m_canUseBeginReadSignal.Close();
				m_canUseBeginReadSignal = null;
			}

			if ((m_canUseBeginWriteSignal != null)) {
				m_canUseBeginWriteSignal.Close();
				m_canUseBeginWriteSignal = null;
			}

			if ((m_readCompleteSignal != null)) {
				m_readCompleteSignal.Close();
				m_readCompleteSignal = null;
			}

			if ((m_lpqStatusNeededSignal != null)) {
				m_lpqStatusNeededSignal.Close();
				m_lpqStatusNeededSignal = null;
			}

			if ((m_jobIsClosingSignal != null)) {
				m_jobIsClosingSignal.Close();
				m_jobIsClosingSignal = null;
			}

			if ((m_lpqTransmitedSignal != null)) {
				m_lpqTransmitedSignal.Close();
				m_lpqTransmitedSignal = null;
			}
			if ((m_threadDoneSignal != null)) {
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}

			if ((m_commandResponseSeenSignal != null)) {
				m_commandResponseSeenSignal.Close();
				m_commandResponseSeenSignal = null;
			}

			if ((m_zeroBytesWereReadSignal != null)) {
				m_zeroBytesWereReadSignal.Close();
				m_zeroBytesWereReadSignal = null;
			}

			// The client is closed before the stream it produced; both are nulled so the polling
			// and callback null checks stop using them.
			if ((m_tcpClient != null)) {
				m_tcpClient.Close();
				m_tcpClient = null;
			}

			if ((m_tcpStream != null)) {
				m_tcpStream.Close();
				m_tcpStream = null;
			}

			// shut these down
			if ((Connected != null)) {
				// The invocation list is copied first, so removing handlers does not disturb the
				// array being walked. Each removal has its own try, so one failure does not stop
				// the rest, and the field is nulled afterwards in any case.
				Delegate[] fds = Connected.GetInvocationList();
				foreach (Delegate d in fds) {
					try {
						Connected -= (CommandPathConnectedEventHandler)d;
					} catch (Exception ex) {
						PrintServerTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
					}
				}
				Connected = null;
			}

			// Same detach pattern as for Connected, applied to the pipe request event.
			if ((CommandBufferFromPrintServer != null)) {
				Delegate[] fds = CommandBufferFromPrintServer.GetInvocationList();
				foreach (Delegate d in fds) {
					try {
						CommandBufferFromPrintServer -= (CommandBufferFromPrintServerEventHandler)d;
					} catch (Exception ex) {
						PrintServerTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
					}
				}
				CommandBufferFromPrintServer = null;
			}

			// Same detach pattern. This also drops the session handler that BindSessions added.
			if ((Disconnected != null)) {
				Delegate[] fds = Disconnected.GetInvocationList();
				foreach (Delegate d in fds) {
					try {
						Disconnected -= (CommandPathDisconnectedEventHandler)d;
					} catch (Exception ex) {
						PrintServerTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
					}
				}
				Disconnected = null;
			}

			// Same detach pattern for the session-bound event.
			if ((CommandPathSessionBound != null)) {
				Delegate[] fds = CommandPathSessionBound.GetInvocationList();
				foreach (Delegate d in fds) {
					try {
						CommandPathSessionBound -= (CommandPathSessionBoundEventHandler)d;
					} catch (Exception ex) {
						PrintServerTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
					}
				}
				CommandPathSessionBound = null;
			}
		}

		/// <summary>
		/// Dispose managed resources.
		/// </summary>
		private void DisposeManagedObjects()
		{
			// Only drops references to buffers and queues so they can be collected; nothing here
			// needs closing.
			if ((m_rxBuffer != null)) {
				m_rxBuffer = null;
			}

			if ((m_commandRequestBuffer != null)) {
				m_commandRequestBuffer = null;
			}

			if ((m_rxMessageHeader != null)) {
				m_rxMessageHeader = null;
			}

			if ((m_txBuffer != null)) {
				m_txBuffer = null;
			}

			if ((m_sPacketBuffer != null)) {
				m_sPacketBuffer = null;
			}

			if ((m_notSyncedTcpBufferQueue != null)) {
				m_notSyncedTcpBufferQueue = null;
			}

			if ((m_syncedTcpBufferQueue != null)) {
				m_syncedTcpBufferQueue = null;
			}
		}

		#endregion

		#region Events and Event Handlers
		/// <summary>
		/// Event that lets the parallel connection know that a parallel buffer from the print server
		/// emulator needs to be handled.
		/// </summary>
		public event CommandBufferFromPrintServerEventHandler CommandBufferFromPrintServer;
		/// <summary>
		/// Raised only from the USB vendor-set branch of HandleGetPrinterPacket, carrying the
		/// request payload. HookCommandPipe adds the communication pipe's handler just before that
		/// call, and UnhookCommandPipe removes it after the wait.
		/// </summary>
		private void FireCommandBufferFromPrintServer(CommandBufferFromPrintServerEventArgs commandBufferFromPrintServerArgs)
		{
			if (CommandBufferFromPrintServer != null) {
				CommandBufferFromPrintServer(this, commandBufferFromPrintServerArgs);
			}
		}

		public delegate void CommandPathSessionBoundEventHandler(object sender, SessionBoundEventArgs e);

		public event CommandPathSessionBoundEventHandler CommandPathSessionBound;
		/// <summary>
		/// Raised after BindSessions succeeds. This happens before the m_session null check and
		/// before the state becomes SessionBound, so a handler cannot rely on the bound state yet.
		/// </summary>
		private void FireCommandPathSessionBound(SessionBoundEventArgs e)
		{
			if (CommandPathSessionBound != null) {
				CommandPathSessionBound(this, e);
			}
		}
		
		public event CommandPathConnectedEventHandler Connected;
		/// <summary>
		/// Raised once per thread from MainPollingLoop, after all signals exist and before the
		/// first read is issued.
		/// </summary>
		private void FireCommandPathConnected(CommandPathConnectedEventArgs e)
		{
			if (Connected != null) {
				Connected(this, e);
			}
		}

		public event CommandPathDisconnectedEventHandler Disconnected;
		/// <summary>
		/// Raised at the end of ThreadStartHandler, whether the loop ended on its own or through
		/// one of the caught exceptions. BindSessions subscribes the bound session's handler here.
		/// </summary>
		private void FireCommandPathDisconnected(CommandPathDisconnectedEventArgs e)
		{
			if (Disconnected != null) {
				Disconnected(this, e);
			}
		}
		#endregion
		#region Enumerations and additional data structures
		/// <summary>
		/// Event data carrying the command connection whose session was bound.
		/// </summary>
		public class SessionBoundEventArgs : EventArgs
		{
			/// <summary>
			/// Carries the connection whose bind succeeded, so a handler can reach it without
			/// casting the sender.
			/// </summary>
			private CCommandConnection m_commandConnection;

			public SessionBoundEventArgs(CCommandConnection commandConnection)
			{
				m_commandConnection = commandConnection;
			}

			public CCommandConnection CommandConnection {
				get { return m_commandConnection; }
			}
		}

		/// <summary>
		/// Enumeration that describes the communication state of the command path connection.
		/// </summary>
		public enum CommandPathStateType
		{
			/// <summary>
			/// Disconnected is both the initial value of m_commandPathCommunicationState and the
			/// value that makes MainPollingLoop break. Connected is set by ThreadStartHandler.
			/// SessionBound is set only after a successful bind with a non-null session, and it
			/// gates PARA_START_READ and the three LPQ info requests.
			/// </summary>
			Disconnected = 0,
			Connected = 1,
			SessionBound = 2
		}

		/// <summary>
		/// Error codes that can be returned by the CommandConnection
		/// </summary>
		public enum CommandPathErrorCodeType : uint
		{
			/// <summary>
			/// These are written big-endian into bytes 8–11 of every response header by
			/// EncodeResponseBuffer.
			/// </summary>
			NO_ERROR = 0,
			UNSUPPORTED_REQUEST = 1,
			INTERNAL_SERVER_ERROR = 2,
			UNSUPPORTED_TYPE = 3,
			UNSUPPORTED_IDENTIFIER = 4,
			REQUEST_ALLOC_FAIL = 5,
			RESPONSE_ALLOC_FAIL = 6,
			MALFORMED_MESSAGE_HEADER = 7,
			MALFORMED_MESSAGE_DATA = 8,
			COMMAND_PATH_NOT_BOUND = 9,
			REQUEST_UNAVAILABLE = 10,
			KA_KICK_RESPONSE = 0xffffffff
		}

		/// <summary>
		/// Response packet sent on the command path.
		/// </summary>
		private class CommandPathResponsePacketType
		{
			/// <summary>
			/// The fields map onto the response frame: requestType in bytes 0–3, requestId in 4–7,
			/// errorCode in 8–11, rxSize in 12–15, and rxData from byte 16 on. rxSize is written
			/// from the field, not from rxData.Length, so every handler sets the two together.
			/// </summary>
			public CommandPathRequestType requestType;
			public CommandPathRequestId requestId;
			public CommandPathErrorCodeType errorCode;
			public uint rxSize;
			public byte[] rxData;
		}

		/// <summary>
		/// Microplex Request Types.  First 4 bytes of message.
		/// </summary>
		public enum CommandPathRequestType : uint
		{
			/// <summary>
			/// Decoded big-endian from bytes 0–3 of a request. HandleRequestPacket routes every
			/// value other than the two named request types, None included, to
			/// HandleBadRequestType.
			/// </summary>
			None = 0,
			GetPrinterDataFromPort,
			MicroplexCustomRequest
		}

		/// <summary>
		/// Microplex Request IDs.  Second 4 bytes of message.
		/// </summary>
		public enum CommandPathRequestId : uint
		{
			/// <summary>
			/// Decoded big-endian from bytes 4–7. The IOCTL_MPLX ids are handled by
			/// HandleMicroplexPacket and the last three by HandleGetPrinterPacket; a value that is
			/// not named is still kept as its raw number by the cast.
			/// </summary>
			IOCTL_MPLX_NONE = 0,
			IOCTL_MPLX_SESSION_BIND = 1,
			IOCTL_MPLX_PARA_START_READ = 2,
			IOCTL_MPLX_LPQ_INFO_REQ_ONCE = 3,
			IOCTL_MPLX_LPQ_INFO_REQ_START = 4,
			IOCTL_MPLX_LPQ_INFO_REQ_STOP = 5,
			IOCTL_MPLX_LPQ_CANCEL_JOB = 6,
			IOCTL_MPLX_LPQ_NO_SYSLOG_SOJ = 7,
			IOCTL_MPLX_KA_START = 16,
			IOCTL_MPLX_KA_STOP = 17,
			IOCTL_MPLX_KA_KICK = 18,
			IOCTL_MPLX_C103_VERSION = 33,
			IOCTL_PAR_QUERY_DEVICE_IDENTIFIER = 1441804,
			IOCTL_USBPRINT_VENDOR_SET_COMMAND = 2228280,
			IOCTL_USBPRINT_VENDOR_GET_COMMAND = 2228284
		}

		private class CommandPathRequestPacketType
		{
			/// <summary>
			/// txSize comes from request bytes 12–15 and sizes txData. Request bytes 8–11 are not
			/// decoded.
			/// </summary>
			public CommandPathRequestType requestType;
			public CommandPathRequestId requestId;
			public uint txSize;
			public byte[] txData;
		}
		#endregion

		// Methods to be used by the parent after this connection has ended
		#region ICommandConnectionInternal Members
		IDataConnectionPrivate ICommandConnectionPrivate.DataConnection {
			// BindSessions overwrites this. It must be set before PARA_START_READ or the
			// keep-alive requests reach the data connection.
			get { return m_dataConnection; }
			set { m_dataConnection = value; }
		}

		IPrintServerSessionPrivate ICommandConnectionPrivate.Session {
			get { return m_session; }
			set { m_session = value; }
		}

		/// <summary>
		/// Must be set before any bind, USB vendor set or LPQ packet is handled, because those
		/// paths dereference m_printServer.
		/// </summary>
		IPrintServerPrivate ICommandConnectionPrivate.PrintServer {
			get { return m_printServer; }
			set { m_printServer = value; }
		}
		#endregion
		#region ICommandConnectionPublic Members
		/// <summary>
		/// A bind request overwrites this with the first two payload bytes, and BindSessions uses
		/// it to look up the data connection.
		/// </summary>
		public ushort SessionId {
			get { return m_sessionId; }
			set { m_sessionId = value; }
		}

		public string EndPointName {
			get { return m_endPointName; }
			set { m_endPointName = value; }
		}

		/// <summary>
		/// Used only as a suffix in trace messages to tell connections apart.
		/// </summary>
		public string ThreadName {
			get { return m_threadName; }
			set { m_threadName = value; }
		}

		public Thread ThreadObject {
			get { return m_thread; }
			set { m_thread = value; }
		}

		/// <summary>
		/// Event handlers reset this before they request a status push, and the polling loop sets
		/// it after TransmitLpqInfo returns. A waiter can therefore tell when the push went out.
		/// MainPollingLoop creates a new event here, replacing any value assigned before the thread
		/// started.
		/// </summary>
		public AutoResetEvent LpqTransmitedSignal {
			get { return m_lpqTransmitedSignal; }
			set { m_lpqTransmitedSignal = value; }
		}

		/// <summary>
		/// Also replaced by MainPollingLoop at startup. Setting it asks the polling thread to send
		/// one LPQ status frame on its next pass.
		/// </summary>
		public AutoResetEvent LpqStatusNeededSignal {
			get { return m_lpqStatusNeededSignal; }
			set { m_lpqStatusNeededSignal = value; }
		}
		#endregion

		#region ICommandConnectionPrivate Members
		/// <summary>
		/// Only records the thread; it does not start it. ThreadStartHandler is the method the
		/// thread has to run.
		/// </summary>
		public void Start(Thread thread)
		{
	    	m_thread = thread;
		}

		/// <summary>
		/// Clears m_keepGoing so the loop exits at its next condition check, then blocks until
		/// ThreadStartHandler signals completion. The wait can last as long as whatever the loop is
		/// blocked in, for example up to 10 seconds in a USB vendor set. If the thread never
		/// created the signal, this returns at once.
		/// </summary>
		public void Stop()
		{
			m_keepGoing = false;
			if (m_threadDoneSignal != null) {
				m_threadDoneSignal.WaitOne();
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}
		}

		public void Disconnect()
		{
	    	// Disconnects the socket without allowing reuse. The loop then sees Connected go
	    	// false, or a read that ends with zero bytes, and exits.
	    	m_tcpClient.Client.Disconnect(false);
		}
		#endregion

		#region Thread handling methods
		/// <summary>
		/// Only stores the client. Buffers, queues and signals are created on the connection
		/// thread, so members that use them must not run before ThreadStartHandler has started.
		/// </summary>
		public CCommandConnection(TcpClient tcpClient)
		{
			m_tcpClient = tcpClient;
		}

		/// <summary>
		/// Thread entry point. It prepares the per-connection state, runs MainPollingLoop until it
		/// returns, then signals Stop and raises Disconnected.
		/// </summary>
		public void ThreadStartHandler()
		{
			try {
				if ((m_tcpClient != null)) {
					m_tcpStream = m_tcpClient.GetStream();
					// The header array holds bytes 0–15 of the frame being parsed. rxBuffer is
					// sized to the socket's receive buffer, so one BeginRead can take whatever the
					// socket holds.
					m_rxMessageHeader = new byte[16];
					m_rxBuffer = new byte[m_tcpClient.ReceiveBufferSize];
					m_notSyncedTcpBufferQueue = new Queue();
					// Read callbacks enqueue on an I/O thread while the polling thread dequeues,
					// so both use the synchronized wrapper. The printer response queue is likewise
					// filled by pipe events and drained by USB get requests.
					m_syncedTcpBufferQueue = Queue.Synchronized(m_notSyncedTcpBufferQueue);
					m_notSyncedPrinterResponseQueue = new Queue();
					m_syncedPrinterResponseQueue = Queue.Synchronized(m_notSyncedPrinterResponseQueue);
					//startup communication state
					m_commandPathCommunicationState = CommandPathStateType.Connected;
					//set up threadDoneSignal
					m_threadDoneSignal = new AutoResetEvent(false);
					//keep stuff going
					m_keepGoing = true;
					//no keep alives yet
					m_keepAlivePeriodSeconds = 0;

					// RemoteEndPoint is read here; a client that is no longer connected at this
					// point would surface through the exception handlers below.
					PrintServerTrace.TraceInfo("CommandConnection: (Connection Detected to " + m_tcpClient.Client.RemoteEndPoint.ToString() + ") " + m_threadName);
					m_endPointName = m_tcpClient.Client.RemoteEndPoint.ToString();
					MainPollingLoop();
				}
			} catch (NullReferenceException e1) {
				PrintServerTrace.TraceInfo("CommandConnection: Null Reference Exception: TargetSite{0}", e1.TargetSite);
				PrintServerTrace.TraceInfo("CommandConnection: Null Reference Exception: StackTrace{0}", e1.StackTrace);
				m_commandPathCommunicationState = CommandPathStateType.Disconnected;
			} catch (InvalidOperationException e2) {
				PrintServerTrace.TraceInfo("CommandConnection: Invalid Op Exception: TargetSite{0}", e2.TargetSite);
				PrintServerTrace.TraceInfo("CommandConnection: Invalid Op Exception: StackTrace{0}", e2.StackTrace);
				m_commandPathCommunicationState = CommandPathStateType.Disconnected;
			}
			// Lets a blocked Stop return. The null check covers a client that was null, in which
			// case the signal was never created.
			if ((m_threadDoneSignal != null)) {
				m_threadDoneSignal.Set();
			}
			// Raised on every exit that reaches this point, so the bound session learns the
			// command path is gone.
			FireCommandPathDisconnected(new CommandPathDisconnectedEventArgs(this));
		}

		/// <summary>
		/// Each pass does the following in order: measures time since the last keep-alive sent and
		/// received, starts a read if none is pending, waits a bounded time for it, parses any
		/// queued bytes into frames and handles them, breaks on Disconnected, sends a keep-alive if
		/// due, checks the receive timeout, and sends LPQ status if requested. All request handling
		/// and most writes happen on this thread.
		/// </summary>
		private void MainPollingLoop()
		{
			bool haveRead = false;
			// Counts consecutive 100 ms polls with no read completion while keep-alives are off.
			// Any completed read resets it, so roughly five seconds of silence ends the
			// connection.
			uint connectTillKeepAliveCounter = CONNECT_TILL_KEEP_ALIVE_TIMEOUT;

			m_writeCompleteSignal = new AutoResetEvent(false);
			m_readCompleteSignal = new AutoResetEvent(false);
			m_lpqStatusNeededSignal = new AutoResetEvent(false);
			m_lpqTransmitedSignal = new AutoResetEvent(false);
			m_commandResponseSeenSignal = new AutoResetEvent(false);
			m_jobIsClosingSignal = new AutoResetEvent(false);
			m_zeroBytesWereReadSignal = new AutoResetEvent(false);
			// Manual-reset events start set, meaning no read or write is pending. A zero-timeout
			// WaitOne tests them without clearing them, and they are cleared only when a BeginRead
			// or BeginWrite is issued.
			m_canUseBeginReadSignal = new ManualResetEvent(true);
			m_canUseBeginWriteSignal = new ManualResetEvent(true);
			DateTime currentTime = DateTime.Now;
			// Both timestamps start at connect time. KA_START resets them again, so keep-alive
			// timing is measured from when keep-alives were enabled.
			m_timeLastKeepAliveSent = currentTime;
			m_timeLastKeepAliveRxd = currentTime;

			FireCommandPathConnected(new CommandPathConnectedEventArgs(this));

			while (((m_tcpClient.Connected) & m_keepGoing)) {
				currentTime = DateTime.Now;
				// Elapsed times are truncated to whole milliseconds.
				uint sendKeepAliveElapsedTimeMillisec = (uint)(currentTime - m_timeLastKeepAliveSent).TotalMilliseconds;
				uint recvKeepAliveElapsedTimeMillisec = (uint)(currentTime - m_timeLastKeepAliveRxd).TotalMilliseconds;
				haveRead = false;

				if (m_keepAlivePeriodSeconds != 0) {
					// The receive window is the timeout times 1500 ms and the send interval is the
					// period times 700 ms. Example: period 5 and timeout 20 give 3500 and 30000;
					// at 12000 ms since the last received kick, 18000 ms remain. Both values go
					// negative once overdue.
					int remainingReceiveMillisec = (int)(m_keepAliveTimeoutSeconds * RECV_KEEP_ALIVE_MSEC_MULT - recvKeepAliveElapsedTimeMillisec);
					int remainingSendMillisec = (int)(m_keepAlivePeriodSeconds * SEND_KEEP_ALIVE_MSEC_MULT - sendKeepAliveElapsedTimeMillisec);
					
					// see if we need to send a keepalive message
					if (remainingSendMillisec < 0) {
						// have to send keepalive first
					} else if (remainingReceiveMillisec < 0) {
						// we have not recieved a keep alive message in time
						PrintServerTrace.TraceInfo("CommandConnection.MainPollingLoop: RECEIVE keep alive expired " + m_threadName);
					} else if (((m_tcpStream != null) && m_tcpClient.Connected)) {
						// see if there is a read pending, if not, create one
						try {
							// Only one BeginRead is outstanding at a time, because every read
							// shares m_rxBuffer; the flag is set again only after the loop sees
							// the read complete.
							if (m_canUseBeginReadSignal.WaitOne(0, false)) {
								m_canUseBeginReadSignal.Reset();
								m_readAsyncResult = m_tcpStream.BeginRead(m_rxBuffer, 0, m_rxBuffer.Length, CommandPathReadCompleteCallback, m_tcpStream);
							}
							// wait until completion or time out (to send out the next keep-alive)
							if (remainingReceiveMillisec < remainingSendMillisec) {
								PrintServerTrace.TraceInfo("CommandConnection waiting for RX of keep alive - {0} milliseconds " + m_threadName, remainingReceiveMillisec.ToString());
								haveRead = m_readCompleteSignal.WaitOne(new TimeSpan(0, 0, 0, 0, remainingReceiveMillisec >> 2), false);
							} else {
								// Ends the wait just as the next keep-alive falls due.
								haveRead = m_readCompleteSignal.WaitOne(new TimeSpan(0, 0, 0, 0, remainingSendMillisec), false);
							}
						}
						catch (IOException ex) {
							// Marks the path disconnected so the loop breaks after this pass.
							PrintServerTrace.TraceInfo("CommandConnection: (Disconnect detected before stream read, KA Started) - IOException: {0}" + m_threadName, ex.Message);
							m_commandPathCommunicationState = CommandPathStateType.Disconnected;
							m_keepAlivePeriodSeconds = 0;
						}
					} else {
						PrintServerTrace.TraceInfo("CommandConnection: (Disconnect detected after stream read, KA Started) " + m_threadName);
						m_commandPathCommunicationState = CommandPathStateType.Disconnected;
						m_keepAlivePeriodSeconds = 0;
					}
				} else {
					if (((m_tcpStream != null) && m_tcpClient.Connected)) {
						// see if there is a read pending, if not, create one
						try {
							if (m_canUseBeginReadSignal.WaitOne(0, false)) {
								m_canUseBeginReadSignal.Reset();
								m_readAsyncResult = m_tcpStream.BeginRead(m_rxBuffer, 0, m_rxBuffer.Length, CommandPathReadCompleteCallback, m_tcpStream);
							}
							// Without keep-alives the loop polls every 100 ms, which paces the
							// connect-to-keep-alive counter.
							haveRead = m_readCompleteSignal.WaitOne(new TimeSpan(0, 0, 0, 0, 100), false);
							if (haveRead) {
								connectTillKeepAliveCounter = CONNECT_TILL_KEEP_ALIVE_TIMEOUT;
							} else {
								PrintServerTrace.TraceInfo("CommandConnection.MainPollingLoop (Did Not Recieve READ Complete before polling time " + m_threadName);
								// The counter is decremented once for each empty poll; after 50 in
								// a row the state becomes Disconnected.
								connectTillKeepAliveCounter--;
								if (connectTillKeepAliveCounter == 0) {
									PrintServerTrace.TraceInfo("CommandConnection.MainPollingLoop (TIMEOUT BETWEEN CONNECT AND KEEP ALIVE START) " + m_threadName);
									m_commandPathCommunicationState = CommandPathStateType.Disconnected;
								}
							}
						} catch (IOException ex) {
							PrintServerTrace.TraceInfo("CommandConnection: (Disconnect detected before initial read, No KA) - IOException: {0}", ex.Message);
							m_commandPathCommunicationState = CommandPathStateType.Disconnected;
						}
					} else {
						PrintServerTrace.TraceInfo("CommandConnection: (Disconnect detected after initial read, No KA) " + m_threadName);
						m_commandPathCommunicationState = CommandPathStateType.Disconnected;
					}
				}

				// The callback has finished, so the pending-read flag is set again and the next
				// pass issues a fresh BeginRead.
				if (haveRead) {
					m_canUseBeginReadSignal.Set();
					// Consuming this auto-reset signal tells whether the last read produced no
					// data. That happens when the peer closed the connection, when EndRead failed,
					// or when the callback ran after Stop.
					if (!m_zeroBytesWereReadSignal.WaitOne(0, false)) {
						if (m_keepGoing & m_syncedTcpBufferQueue.Count > 0) {
							// Drains every queued chunk. The header pointer and request buffer
							// persist across chunks and passes, so a frame split over several
							// reads is reassembled.
							while ((m_syncedTcpBufferQueue.Count > 0)) {
								byte[] sessionCommands = (byte[])m_syncedTcpBufferQueue.Dequeue();
								int sessionCommandsLength = sessionCommands.Length;
								int i = 0;
								byte currentbyte;
								for (i = 0; (i < sessionCommandsLength); i++) {
									currentbyte = sessionCommands[i];
									// Example: header bytes 12–15 of 00 00 00 04 give a 4-byte
									// payload and a 20-byte buffer. The payload bytes go to
									// indexes 16–19, and when the pointer reaches 20 the frame is
									// dispatched. A zero-length payload is dispatched as soon as
									// the header completes.
									if ((m_rxMessageHeaderPtr < 16)) {
										// The size stays 0 until the header is complete, when it
										// is read from bytes 12–15.
										m_commandRequestTxSize = 0;
										//we are still reading a valid header
										m_rxMessageHeader[m_rxMessageHeaderPtr] = currentbyte;
										m_rxMessageHeaderPtr++;
										if ((m_rxMessageHeaderPtr == 16)) {
											//completed the header frame, do something about it
											m_commandRequestTxSize = (uint)((m_rxMessageHeader[12] << 24) + (m_rxMessageHeader[13] << 16) + (m_rxMessageHeader[14] << 8) + m_rxMessageHeader[15]);
											m_commandRequestBuffer = new byte[(16 + m_commandRequestTxSize)];
										}
									} else {
										// The pointer indexes the whole frame, header included, so
										// payload byte n is stored at 16 + n.
										m_commandRequestBuffer[m_rxMessageHeaderPtr] = currentbyte;
										m_rxMessageHeaderPtr++;
									}

									if (m_rxMessageHeaderPtr == (16 + m_commandRequestTxSize)) {
										//copy the header into the buffer to reuse the parse procedures
										m_rxMessageHeader.CopyTo(m_commandRequestBuffer, 0);
										//we have a complete packet, send it off
										HandleRequestBuffer(m_commandRequestBuffer);
										//throw away the packet, begin message search
										m_rxMessageHeaderPtr = 0;
									}
								}
							}
						}
					} else {
						// A read that ends with zero bytes is treated as the peer closing the
						// connection.
						PrintServerTrace.TraceInfo("CCommandConnection.MainPollingLoop: Read of 0 bytes - disconnect detected " + m_threadName);
						m_commandPathCommunicationState = CommandPathStateType.Disconnected;
						//THIS REALLY NEEDS TO BE HERE, IF WE GET A SHUTDOWN FROM THE HOST IN THE MIDDLE OF A KV DATA TRANSFER ON THE READ
						//WE WILL HAVE ALREADY READ 0 BYTES - JAMMING UP THE READ/WRITE SEMAPHORE AND STOPPING THE KA FROM GOING
						m_keepAlivePeriodSeconds = 0;
					}
				}

				//break out if its a disconnect
				if ((m_commandPathCommunicationState == CommandPathStateType.Disconnected)) {
					// Breaking here comes before the keep-alive block, so nothing more is sent on
					// a path already marked disconnected.
					break;
				}

				//SEND KEEP ALIVE
				if ((m_keepAlivePeriodSeconds != 0)) {
					// Sent once the elapsed time reaches the period times 700 ms, for example
					// every 3500 ms or more for a 5 second period. The timestamp used is the one
					// taken at the top of this pass.
					if ((sendKeepAliveElapsedTimeMillisec >= (m_keepAlivePeriodSeconds * SEND_KEEP_ALIVE_MSEC_MULT))) {
						//a second is a second is a second, right,
						m_timeLastKeepAliveSent = currentTime;
						// A keep-alive is a bare 16-byte header: MicroplexCustomRequest,
						// IOCTL_MPLX_KA_KICK, NO_ERROR, with a zero length.
						CommandPathResponsePacketType aKeepAlivePacket = new CommandPathResponsePacketType();
						aKeepAlivePacket.requestType = CommandPathRequestType.MicroplexCustomRequest;
						aKeepAlivePacket.requestId = CommandPathRequestId.IOCTL_MPLX_KA_KICK;
						aKeepAlivePacket.errorCode = CommandPathErrorCodeType.NO_ERROR;
						aKeepAlivePacket.rxData = new byte[0];
						aKeepAlivePacket.rxSize = (uint)aKeepAlivePacket.rxData.Length;
						m_txBuffer = EncodeResponseBuffer(aKeepAlivePacket);
						SendCommandPathResponseBuffer(m_txBuffer);
						// This tally is only incremented.
						m_keepAlivesSent++;
					}

					// m_timeLastKeepAliveRxd moves only when the peer sends KA_KICK, or on
					// KA_START. With a 20 second timeout, more than 30000 ms without a kick ends
					// the connection.
					if (recvKeepAliveElapsedTimeMillisec > (m_keepAliveTimeoutSeconds * RECV_KEEP_ALIVE_MSEC_MULT)) {
						//WE DIDN'T GET EXPECTED KEEP ALIVES FROM THE PRINTER
						//if the PJL port does not get a keep alive to detect a disconnect,
						//it will not disconnect
						PrintServerTrace.TraceInfo("CommandConnection: (DID NOT RECIEVE EXPECTED KEEP ALIVE) " + m_threadName);
						m_commandPathCommunicationState = CommandPathStateType.Disconnected;
						// Once the socket is disconnected, either the while condition or the state
						// check on the next pass ends the loop.
						m_tcpClient.Client.Disconnect(false);
					}
				}

				// Other threads only raise this signal, and the polling thread does the send, so
				// status frames go out between request frames rather than in the middle of one. A
				// session must already be bound.
				if ((m_lpqStatusNeededSignal.WaitOne(0, false)) && (m_session != null)) {
					TransmitLpqInfo(false);
					// Set after the send returns, whether the write completed or timed out after
					// 500 ms.
					LpqTransmitedSignal.Set();
				}
			}
			// Ends any read or write still pending so its IAsyncResult is completed before the
			// thread finishes. EndRead blocks until the read finishes or the socket fails.
			try {
				//end outstanding reads and writes
				if (((m_readAsyncResult != null))) {
					// A cleared flag means the loop never saw this read complete.
					if ((!m_canUseBeginReadSignal.WaitOne(0, false))) {
						PrintServerTrace.TraceInfo("CommandConnection.MainPollingLoop: ENDING A OUTSTANDING READ ON THE STREAM " + m_threadName);
						m_tcpStream.EndRead(m_readAsyncResult);
						m_canUseBeginReadSignal.Set();
					}
				}
				if (((m_writeAsyncResult != null))) {
					if ((!m_canUseBeginWriteSignal.WaitOne(0, false))) {
						PrintServerTrace.TraceInfo("CommandConnection.MainPollingLoop: ENDING A OUTSTANDING WRITE ON THE STREAM " + m_threadName);
						m_tcpStream.EndWrite(m_writeAsyncResult);
						m_canUseBeginWriteSignal.Set();
					}
				}
			}
			catch (IOException ex) {
				PrintServerTrace.TraceInfo("CCommandConnection.MainPollingLoop: IOException={0} " + m_threadName, ex.Message);
			}
			catch (ObjectDisposedException ex) {
				PrintServerTrace.TraceInfo("CCommandConnection.MainPollingLoop: ObjectDisposedException={0} " + m_threadName, ex.Message);
			}

			//this only happens when stop is called from the outside
			if (!m_keepGoing) {
				PrintServerTrace.TraceInfo("CCommandConnection.MainPollingLoop: Disconnect due to terminate command " + m_threadName);
			}
		}
		#endregion

		#region Handle New Data Connection Event
		/// <summary>
		/// Subscribed to the pipe only while a USB vendor set is in progress. Each chunk is copied
		/// and queued on its own. A chunk shorter than 520 bytes marks the end of a reply and wakes
		/// the waiting set. Longer chunks do not signal, so the set keeps waiting, up to its 10
		/// second limit, for a shorter one.
		/// </summary>
		public virtual void CommandBufferToPrintServerEventHandler(object sender, CommandBufferToPrintServerEventArgs commandBufferToPrintServerArgs)
		{
			if ((commandBufferToPrintServerArgs != null) && (commandBufferToPrintServerArgs.Buffer != null)) {
				//if the length of a buffer is 512 or great, looks like the printer transmits up to 512 bytes
				//at a time to the host, most bytes ever recieved are 264
				byte[] bufferCopy = new byte[commandBufferToPrintServerArgs.Buffer.Length];
				commandBufferToPrintServerArgs.Buffer.CopyTo(bufferCopy, 0);
				m_syncedPrinterResponseQueue.Enqueue(bufferCopy);
				if ((bufferCopy.Length < 520)) {
					m_commandResponseSeenSignal.Set();
				} else {
					PrintServerTrace.TraceInfo("Buffer To Be continued: ");
				}
			}
		}

		// Joins this connection to the print server's pipe while a printer command is on its way
		private void HookCommandPipe()
		{
			// Requires m_printServer and its CommunicationPipe. It wires both directions: requests
			// out through CommandBufferFromPrintServer and printer replies back into
			// CommandBufferToPrintServerEventHandler.
			CommandBufferFromPrintServer += new CommandBufferFromPrintServerEventHandler(m_printServer.CommunicationPipe.CommandBufferFromPrintServerEventHandler);
			m_printServer.CommunicationPipe.CommandBufferToPrintServer += new CommandBufferToPrintServerEventHandler(CommandBufferToPrintServerEventHandler);
		}

		private void UnhookCommandPipe()
		{
			// Delegates compare equal by target and method, so these freshly built delegates
			// remove the ones HookCommandPipe added. Replies that arrive after this are not
			// queued.
			CommandBufferFromPrintServer -= new CommandBufferFromPrintServerEventHandler(m_printServer.CommunicationPipe.CommandBufferFromPrintServerEventHandler);
			m_printServer.CommunicationPipe.CommandBufferToPrintServer -= new CommandBufferToPrintServerEventHandler(CommandBufferToPrintServerEventHandler);
		}
		#endregion
	
		// Handlers for events indicating a change in the print server job queue
		#region Handle QueuePositionChanged
		public void QueuePositionChangedEventHandler(object sender, PrintServerQueuePositionChangedEventArgs evQueuePositionChanged)
		{
			// Acts only when the session has asynchronous LPQ enabled, which LPQ_START turns on,
			// and after the loop has created the signal. LpqTransmitedSignal is reset first so a
			// waiter cannot see a set left over from an earlier push.
			if (((evQueuePositionChanged != null) && (evQueuePositionChanged.Session.AsyncLpqInfo)) && (m_lpqStatusNeededSignal != null)) {
				LpqTransmitedSignal.Reset();
				m_lpqStatusNeededSignal.Set();
			}
		}
		#endregion

		#region Handle Print Job Session Bound Command Path

		/// <summary>
		/// Each listed status asks the polling thread for one status push, under the same
		/// AsyncLpqInfo and null-signal conditions as the queue-position handler. Any other status
		/// is only traced.
		/// </summary>
		public void PrintServerSessionStatusChangedEventHandler(object sender, PrintServerSessionStatusChangedEventArgs evStateChanged)
		{
			if ((evStateChanged != null)) {
				PrintServerTrace.TraceInfo("CommandConnection.PrintServerSessionStatusChangedEventHandler: Session Status: {0} " + m_threadName, evStateChanged.Session.SessionStatus.ToString());
				//if the transmit isn't allowed, it needs more time to push out old status bits
				if ((evStateChanged.Session.AsyncLpqInfo)) {
					switch (evStateChanged.Session.SessionStatus) {
						case PrintServerSessionStatusType.queued:
						case PrintServerSessionStatusType.opening:
						case PrintServerSessionStatusType.printing:
						case PrintServerSessionStatusType.closing:
						case PrintServerSessionStatusType.jobsent:
						case PrintServerSessionStatusType.jobprinted:
						case PrintServerSessionStatusType.jobcanceled:
							if ((m_lpqStatusNeededSignal != null)) {
								LpqTransmitedSignal.Reset();
								m_lpqStatusNeededSignal.Set();
							}
							break;
						
					}
				}
			}
		}
		#endregion
	
		// Microplex command path network interface methods
		#region Microplex command path network interface methods
		public void CommandPathWriteCompleteCallback(IAsyncResult ar)
		{
			// Runs on an I/O thread. The write-complete signal is set only while m_keepGoing is
			// true and EndWrite did not throw. Otherwise SendCommandPathResponseBuffer times out
			// after 500 ms and logs the frame.
			if (m_keepGoing) {
				try {
					if (((ar != null)) && ((ar.IsCompleted == true) && (m_tcpStream != null))) {
						m_tcpStream.EndWrite(ar);
					}
					m_writeCompleteSignal.Set();
				}
				catch (IOException ex) {
					PrintServerTrace.TraceInfo("CommandConnection.CommandPathWriteCompleteCallback: IOException = {0} " + m_threadName, ex.Message);
				}
				catch (NullReferenceException ex) {
					PrintServerTrace.TraceInfo("CommandConnection.CommandPathWriteCompleteCallback: NullReferenceException = {0} " + m_threadName, ex.Message);
				}
			}
		}

		/// <summary>
		/// The received bytes are copied to an array of exactly bytesRead, because m_rxBuffer is
		/// reused by the next BeginRead. bytesRead stays 0 when the peer closed, when EndRead
		/// threw, or after Stop, and each of those raises the zero-bytes signal. The read-complete
		/// signal is raised in every case so the loop wakes and rechecks.
		/// </summary>
		public void CommandPathReadCompleteCallback(IAsyncResult ar)
		{
			int bytesRead = 0;
			if (m_keepGoing) {
				try {
					// Finish asynchronous read into readBuffer and return number of bytes read.
					if (((ar != null)) && ((ar.IsCompleted == true) && (m_tcpStream != null))) {
						bytesRead = m_tcpStream.EndRead(ar);
						byte[] rxBytes = new byte[bytesRead];
						Array.Copy(m_rxBuffer, rxBytes, bytesRead);
						m_syncedTcpBufferQueue.Enqueue(rxBytes);
					}
				}
				catch (IOException exIo) {
					PrintServerTrace.TraceInfo("CommandConnection.CommandPathReadCompleteCallback: IOException={0} " + m_threadName, exIo.Message);
				}
				catch (NullReferenceException exNull) {
					PrintServerTrace.TraceInfo("CommandConnection.CommandPathReadCompleteCallback: NullReferenceException={0} " + m_threadName, exNull.Message);
				}
				catch (ObjectDisposedException exDisposed) {
					PrintServerTrace.TraceInfo("CommandConnection.CommandPathReadCompleteCallback: ObjectDisposedException={0} " + m_threadName, exDisposed.Message);
				}
			}
			try {
				if (bytesRead == 0) {
					m_zeroBytesWereReadSignal.Set();
				}
				//SetReadCompleteSignal on completion of read callback this is set,
				//could be set while shutting down but should execute the loop again
				if ((m_readCompleteSignal != null)) {
					m_readCompleteSignal.Set();
				}
			}
			catch (NullReferenceException exNull) {
				PrintServerTrace.TraceInfo("CommandConnection.CommandPathReadCompleteCallback: NullReferenceException={0} " + m_threadName, exNull.Message);
			}
		}

		/// <summary>
		/// Writes one frame and blocks the caller for up to 500 ms waiting for the write callback,
		/// then marks writing available again whatever the outcome. If a write is still pending, no
		/// new BeginWrite is issued. When the write does not finish in time, the frame is traced as
		/// hex with no leading zeros; bytes 0x00 0x0A appear as "0 a ".
		/// </summary>
		public void SendCommandPathResponseBuffer(byte[] theBuffer)
		{
			bool haveWritten = false;
			string hexString;
			try {
				if ((m_tcpStream != null)) {
					if (m_canUseBeginWriteSignal.WaitOne(0, false)) {
						m_canUseBeginWriteSignal.Reset();
						m_writeAsyncResult = m_tcpStream.BeginWrite(theBuffer, 0, theBuffer.Length, CommandPathWriteCompleteCallback, m_tcpStream);
					}
					haveWritten = m_writeCompleteSignal.WaitOne(new TimeSpan(0, 0, 0, 0, 500), false);
					m_canUseBeginWriteSignal.Set();
				}

			}
			catch (IOException ex) {
				PrintServerTrace.TraceInfo("CommandConnection.SendCommandPathResponseBuffer: IOException={0} " + m_threadName, ex.Message);

				m_canUseBeginWriteSignal.Set();
			}
			catch (NullReferenceException ex) {
				PrintServerTrace.TraceInfo("CommandConnection.SendCommandPathResponseBuffer: NullReferenceException={0} " + m_threadName, ex.Message);
			}
			if ((!haveWritten)) {
				PrintServerTrace.TraceInfo("CommandConnection.SendCommandPathResponseBuffer: Tcp Write NOT completed {0} ", m_threadName);
				hexString = "";
				foreach (byte aByte in theBuffer) {
					hexString = hexString + aByte.ToString("x") + " ";
				}
				PrintServerTrace.TraceInfo("CommandConnection.SendCommandPathResponseBuffer: {0} {1}", hexString, m_threadName);
			}
		}

		/// <summary>
		/// Expects a complete frame: a 16-byte header whose bytes 12–15 give the payload length
		/// that follows.
		/// </summary>
		public void HandleRequestBuffer(byte[] parmBuffer)
		{
			CommandPathRequestPacketType theCommandPathRequestPacket = DecodeRequestBuffer(parmBuffer);
			HandleRequestPacket(theCommandPathRequestPacket);
		}

		private void HandleRequestPacket(CommandPathRequestPacketType aCommandPathRequestPacket)
		{
			switch (aCommandPathRequestPacket.requestType) {
				case CommandPathRequestType.MicroplexCustomRequest:
					HandleMicroplexPacket(aCommandPathRequestPacket);
					break;
				case CommandPathRequestType.GetPrinterDataFromPort:
					HandleGetPrinterPacket(aCommandPathRequestPacket);
					break;
				default:
					HandleBadRequestType(aCommandPathRequestPacket);
					break;
			}
		}

		/// <summary>
		/// Reads bytes 0–3 as the type and 4–7 as the id, big-endian, skips 8–11, and copies txSize
		/// payload bytes starting at 16. Example: 00 00 00 02 00 00 00 01 decodes to
		/// MicroplexCustomRequest with IOCTL_MPLX_SESSION_BIND.
		/// </summary>
		private static CommandPathRequestPacketType DecodeRequestBuffer(byte[] theBuffer)
		{
			CommandPathRequestPacketType theCommandPathRequestPacket = new CommandPathRequestPacketType();
			theCommandPathRequestPacket.requestType = (CommandPathRequestType)((theBuffer[0] << 24) + (theBuffer[1] << 16) + (theBuffer[2] << 8) + theBuffer[3]);
			theCommandPathRequestPacket.requestId = (CommandPathRequestId)((theBuffer[4] << 24) + (theBuffer[5] << 16) + (theBuffer[6] << 8) + theBuffer[7]);
			theCommandPathRequestPacket.txSize = (uint)((theBuffer[12] << 24) + (theBuffer[13] << 16) + (theBuffer[14] << 8) + theBuffer[15]);
			theCommandPathRequestPacket.txData = new byte[theCommandPathRequestPacket.txSize];
			for (int i = 0; ((uint)i < theCommandPathRequestPacket.txSize); i++) {
				theCommandPathRequestPacket.txData[i] = theBuffer[(16 + i)];
			}
			return theCommandPathRequestPacket;
		}

		/// <summary>
		/// Allocates 16 bytes plus the payload, or just the header when rxData is null, and writes
		/// all four header fields big-endian. Example: a keep-alive encodes as 00 00 00 02 00 00 00
		/// 12 followed by eight zero bytes.
		/// </summary>
		private static byte[] EncodeResponseBuffer(CommandPathResponsePacketType theCommandPathResponsePacket)
		{
			byte[] theBuffer;
			if ((theCommandPathResponsePacket.rxData != null)) {
				theBuffer = new byte[(theCommandPathResponsePacket.rxData.Length + 16)];
			} else {
				theBuffer = new byte[16];
			}
			theBuffer[0] = (byte)((uint)theCommandPathResponsePacket.requestType >> 24);
			theBuffer[1] = (byte)((uint)theCommandPathResponsePacket.requestType >> 16);
			theBuffer[2] = (byte)((uint)theCommandPathResponsePacket.requestType >> 8);
			theBuffer[3] = (byte)((uint)theCommandPathResponsePacket.requestType >> 0);
			theBuffer[4] = (byte)((uint)theCommandPathResponsePacket.requestId >> 24);
			theBuffer[5] = (byte)((uint)theCommandPathResponsePacket.requestId >> 16);
			theBuffer[6] = (byte)((uint)theCommandPathResponsePacket.requestId >> 8);
			theBuffer[7] = (byte)((uint)theCommandPathResponsePacket.requestId >> 0);
			//both are param 4 on microplex send execute requests
			theBuffer[8] = (byte)((uint)theCommandPathResponsePacket.errorCode >> 24);
			theBuffer[9] = (byte)((uint)theCommandPathResponsePacket.errorCode >> 16);
			theBuffer[10] = (byte)((uint)theCommandPathResponsePacket.errorCode >> 8);
			theBuffer[11] = (byte)((uint)theCommandPathResponsePacket.errorCode >> 0);
			theBuffer[12] = (byte)(theCommandPathResponsePacket.rxSize >> 24);
			theBuffer[13] = (byte)(theCommandPathResponsePacket.rxSize >> 16);
			theBuffer[14] = (byte)(theCommandPathResponsePacket.rxSize >> 8);
			theBuffer[15] = (byte)(theCommandPathResponsePacket.rxSize >> 0);
			if ((theCommandPathResponsePacket.rxData != null)) {
				for (uint i = 0; (i < theCommandPathResponsePacket.rxData.Length); i++) {
					theBuffer[(int)(16 + i)] = theCommandPathResponsePacket.rxData[i];
				}
			}
			return theBuffer;
		}
		#endregion

		#region Handle Microplex Packet
		/// <summary>
		/// The response starts as an echo of the request's type, id, size and payload with
		/// NO_ERROR, and each case overrides what it needs. Cases that keep the payload, Cancel Job
		/// and unsupported ids, send the request payload back. KA_KICK is the one id here that gets
		/// no reply.
		/// </summary>
		private void HandleMicroplexPacket(CommandPathRequestPacketType theCommandPathRequestPacket)
		{
			byte[] theBuffer;
			CommandPathResponsePacketType theCommandPathResponsePacket = new CommandPathResponsePacketType();
			theCommandPathResponsePacket.requestType = theCommandPathRequestPacket.requestType;
			theCommandPathResponsePacket.requestId = theCommandPathRequestPacket.requestId;
			theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.NO_ERROR;
			theCommandPathResponsePacket.rxSize = theCommandPathRequestPacket.txSize;
			theCommandPathResponsePacket.rxData = theCommandPathRequestPacket.txData;

			bool bindSuccessful;
			byte[] lastNibbleResponse;
			switch (theCommandPathRequestPacket.requestId) {
				#region IOCTL_MPLX_SESSION_BIND
				case CommandPathRequestId.IOCTL_MPLX_SESSION_BIND:
					//sessions bind
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Bind) " + ThreadName);
					
					// A bind is accepted only when not already bound. The session id is the first
					// two payload bytes, big-endian; for example 01 2C gives 300.
					if ((m_commandPathCommunicationState != CommandPathStateType.SessionBound)) {
						//in case we're left on
						m_keepAlivePeriodSeconds = 0;
						m_sessionId = (ushort)((theCommandPathRequestPacket.txData[0] << 8) + theCommandPathRequestPacket.txData[1]);
						// The session-bound event fires on lookup success even when the session
						// turns out to be null below.
						bindSuccessful = BindSessions();
						if ((bindSuccessful)) {
							FireCommandPathSessionBound(new SessionBoundEventArgs(this));
							if ((m_session != null)) {
								//push this capability into the session, otherwise it looks nothing like the zebra
								m_session.QueuePositionChanged += new PrintServerQueuePositionChangedEventHandler(QueuePositionChangedEventHandler);
								m_commandPathCommunicationState = CommandPathStateType.SessionBound;
							} else {
								PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Bind) PRINT JOB NOT NULL " + ThreadName);
								theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
							}
						} else {
							theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
							PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Bind) NOT BOUND " + ThreadName);
						}
					} else {
						theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
						PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Bind) ALREADY BOUND " + ThreadName);
					}
					// Every bind reply has an empty payload; success or failure is carried only in
					// the error code.
					theCommandPathResponsePacket.rxData = new byte[0];
					theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;

					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				#region IOCTL_MPLX_PARA_START_READ
				//THESE TWO ARE used by host-nibble mfps to enter device id mode, where the device id is sent
				//in response without nibbling, Lazer presents this path type before every nibble exchange
				case CommandPathRequestId.IOCTL_MPLX_PARA_START_READ:
					//LazerDriver is requesting a respond from the data connection,
					//for us it means sayonara and, deliver the prepared response
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Para Start Read) " + ThreadName);
					// Replies with the 2-byte big-endian length of the data connection's last
					// nibble response, then sends that response on the data path. For example, 300
					// bytes is sent as 01 2C. The command reply goes out first so the peer knows
					// how much data to expect.
					if ((m_commandPathCommunicationState == CommandPathStateType.SessionBound)) {
						//sends out whatever nibble response is the last to be exchanged in the data path,
						//I call this the nibble hammer - pound away and do something with it
						lastNibbleResponse = m_dataConnection.LastNibbleExchangeResponse;
						
						theCommandPathResponsePacket.rxData = new byte[2];
						if (lastNibbleResponse != null) {
							theCommandPathResponsePacket.rxData[0] = (byte)(lastNibbleResponse.Length >> 8);
							theCommandPathResponsePacket.rxData[1] = (byte)(lastNibbleResponse.Length);
						} else {
							theCommandPathResponsePacket.rxData[0] = 0;
							theCommandPathResponsePacket.rxData[1] = 0;
						}

						theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
						theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
						SendCommandPathResponseBuffer(theBuffer);

						if (lastNibbleResponse != null) {
							m_dataConnection.SendDataPathBuffer(lastNibbleResponse);
						}
					} else {
						theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
						theCommandPathResponsePacket.rxData = new byte[0];
						theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
						theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
						SendCommandPathResponseBuffer(theBuffer);
					}
					break;
				#endregion
				#region IOCTL_MPLX_LPQ_INFO_REQ_ONCE
				//THESE USED TO BE HIGHER, 3-5 are needed for print job
				//WINDOWS XP LPQ INFO REQUEST PATH
				case CommandPathRequestId.IOCTL_MPLX_LPQ_INFO_REQ_ONCE:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (LPQ Once) " + ThreadName);
					if ((m_commandPathCommunicationState == CommandPathStateType.SessionBound)) {
						// Answers with the 10-byte status payload that BuildAsyncLpqInfoPacket
						// fills in.
						BuildAsyncLpqInfoPacket(ref theCommandPathResponsePacket, false);
					} else {
						theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
						theCommandPathResponsePacket.rxData = new byte[0];
						theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					}

					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;

				//LPQ INFO REQUEST START PATH
				case CommandPathRequestId.IOCTL_MPLX_LPQ_INFO_REQ_START:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (LPQ Start) " + ThreadName);
					if ((m_commandPathCommunicationState == CommandPathStateType.SessionBound)) {
						//tell the session to start dishing out info
						m_session.AsyncLpqInfo = true;
						BuildAsyncLpqInfoPacket(ref theCommandPathResponsePacket, false);
					} else {
						theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
						theCommandPathResponsePacket.rxData = new byte[0];
						theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					}

					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;

				//LPQ INFO REQUEST STOP PATH
				case CommandPathRequestId.IOCTL_MPLX_LPQ_INFO_REQ_STOP:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (LPQ Stop) " + ThreadName);
					if ((m_commandPathCommunicationState == CommandPathStateType.SessionBound)) {
						//tell the session to quit dishing out info
						m_session.AsyncLpqInfo = false;
						BuildAsyncLpqInfoPacket(ref theCommandPathResponsePacket, false);
					} else {
						theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.COMMAND_PATH_NOT_BOUND;
						theCommandPathResponsePacket.rxData = new byte[0];
						theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					}

					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				#region IOCTL_MPLX_LPQ_CANCEL_JOB
				//CANCEL PATH
				case CommandPathRequestId.IOCTL_MPLX_LPQ_CANCEL_JOB:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Cancel Job) " + ThreadName);
					// Nothing is cancelled here; the request is only echoed back with NO_ERROR.
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				#region IOCTL_MPLX_LPQ_NO_SYSLOG_SOJ
				//NO SYSLOG PATH
				case CommandPathRequestId.IOCTL_MPLX_LPQ_NO_SYSLOG_SOJ:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (No Syslog) " + ThreadName);
					if ((m_session != null)) {
						// Only flags the session when one is bound; the empty reply is sent either
						// way.
						m_session.NoSendSyslog = true;
					}
					theCommandPathResponsePacket.rxData = new byte[0];
					theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;

					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				#region IOCTL_MPLX_KA
				//4 byte ping command
				case CommandPathRequestId.IOCTL_MPLX_KA_START:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Keep Alive Start) " + ThreadName);
					// The period is payload bytes 0–1 and the timeout bytes 2–3, both in seconds.
					// When fewer than 4 bytes arrive, the timeout is four times the period; for
					// example 00 05 gives 5 and 20. A period of 0 leaves keep-alives off.
					m_keepAlivePeriodSeconds = (uint)((theCommandPathRequestPacket.txData[0] << 8) + theCommandPathRequestPacket.txData[1]);
					if (theCommandPathRequestPacket.txData.Length < 4) {
						//if nothing comes in, default to 4x ka period as on windows
						m_keepAliveTimeoutSeconds = m_keepAlivePeriodSeconds * 4;
					} else {
						m_keepAliveTimeoutSeconds = (uint)((theCommandPathRequestPacket.txData[2] << 8) + theCommandPathRequestPacket.txData[3]);
					}
					theCommandPathResponsePacket.rxData = new byte[0];
					theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					//IF THE KEEP ALIVES NEVER START, WE WILL RUN INTO AN INFINITE LOOP EXPECTING KEEP ALIVES, SO RESET THE TIMERS
					m_timeLastKeepAliveSent = DateTime.Now;
					m_timeLastKeepAliveRxd = DateTime.Now;
					//keep alives begin on data path, but printers can stop in additional modes
					if ((m_dataConnection != null)) {
						// The data connection is told so it can act on keep-alives starting.
						m_dataConnection.KeepAlivesStarted();
					}
					break;
				//STOP KEEP ALIVE
				case CommandPathRequestId.IOCTL_MPLX_KA_STOP:
					//quit if you're wondering
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Keep Alive Stop) " + ThreadName);
					// A zero period returns the loop to 100 ms polling with the
					// connect-to-keep-alive counter.
					m_keepAlivePeriodSeconds = 0;
					theCommandPathResponsePacket.rxData = new byte[0];
					theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					if ((m_dataConnection != null)) {
						m_dataConnection.KeepAlivesStopped();
					}
					break;
				//COMMAND PATH RECIEVING KEEP ALIVE RESPONSE FROM PRINTER
				case CommandPathRequestId.IOCTL_MPLX_KA_KICK:
					//log that we got it
					m_timeLastKeepAliveRxd = DateTime.Now;
					break;
				#endregion
				#region IOCTL_MPLX_C103_VERSION
				//DONE EVERY TIME WE ENTER C103 MODE, IF THIS IS NOT SENT, WE NEVER ENTER C103 MODE
				//I'M MAKING OLD C103 MODE LOOK LIKE OLD WINDOWS SO IT ISN'T USED
				case CommandPathRequestId.IOCTL_MPLX_C103_VERSION:
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (C103 Version) " + ThreadName);
					string c103StatusString = "1.10";
					// The reply payload is whatever StringManipulation.StringToByteArray produces
					// for the version string, with rxSize taken from its length.
					theCommandPathResponsePacket.rxData = StringManipulation.StringToByteArray(c103StatusString);
					theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				default:
					// Unknown ids are answered with UNSUPPORTED_IDENTIFIER and the request payload
					// echoed back.
					PrintServerTrace.TraceInfo("CommandConnection.HandleMicroplexPacket: (Unsupported Id = 0x{0}) " + ThreadName, theCommandPathRequestPacket.requestId.ToString("x"));
					theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.UNSUPPORTED_IDENTIFIER;
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
			}
		}
		#endregion

		#region Session Binding
		/// <summary>
		/// This method is called by the CommandConnection after the sessionid has been obtained.  The
		/// binding consists of finding the data connection based on the session id, attaching this
		/// command connection to it and taking over its session.
		/// </summary>
		/// <remarks></remarks>

		public bool BindSessions()
		{
			// Looks up the data connection by SessionId. On success it links the data connection,
			// this connection and that connection's session both ways, and subscribes the session
			// to Disconnected so it hears when this thread ends. On failure nothing is changed.
			bool bindSuccessful;
			//associate threads and pipes
			IDataConnectionPrivate dataConnection = m_printServer.DataConnectionManager.FindDataConnection(SessionId);
			if (dataConnection != null) {
				PrintServerTrace.TraceInfo("CommandConnection.BindSessions: Session ID Found in Data Connections " + m_threadName);
				m_dataConnection = dataConnection;
				dataConnection.CommandConnection = this;
				m_session = dataConnection.Session;
				m_session.CommandConnection = this;

				Disconnected += m_session.CommandPathDisconnectedEventHandler;
			} else {
				PrintServerTrace.TraceInfo("CommandConnection.BindSessions: Session ID NOT FOUND in Data Connections " + m_threadName);
			}
			// The result depends only on the lookup; the caller checks separately whether the
			// session is null.
			bindSuccessful = !(dataConnection == null);

			return bindSuccessful;
		}
		#endregion

		#region Handle Printer Response Packets
		/// <summary>
		/// Answers only the three ids below. Any other id with this request type gets no response
		/// at all.
		/// </summary>
		private void HandleGetPrinterPacket(CommandPathRequestPacketType theCommandPathRequestPacket)
		{
			byte[] theBuffer;
			CommandPathResponsePacketType theCommandPathResponsePacket = new CommandPathResponsePacketType();
			theCommandPathResponsePacket.requestType = theCommandPathRequestPacket.requestType;
			theCommandPathResponsePacket.requestId = theCommandPathRequestPacket.requestId;
			theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.NO_ERROR;
			theCommandPathResponsePacket.rxSize = theCommandPathRequestPacket.txSize;
			theCommandPathResponsePacket.rxData = theCommandPathRequestPacket.txData;

			switch (theCommandPathRequestPacket.requestId) {
				#region IOCTL_PAR_QUERY_DEVICE_IDENTIFIER
				//we use this for parallel to return an empty device id, if device id is enabled, then I'll use it, 
				case CommandPathRequestId.IOCTL_PAR_QUERY_DEVICE_IDENTIFIER:
					//mf_prt.dll
					PrintServerTrace.TraceInfo("CommandConnection.HandleGetPrinterPacket: (Parallel Device Id) " + m_threadName);
					// Echoes the request payload back as the device identifier, with its size
					// recomputed from the array.
					theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				#region IOCTL_USBPRINT_VENDOR_SET_COMMAND
				// Everything in this method is being called on the CommandPath/printerManagement port
				// To get a swichyvar, get a device id in connection mode, get status in connection mode, 
				//send into enter cp text mode, send get and set device id, any get device id on this port, after setting context in dnp mode, do device id get and set
				case CommandPathRequestId.IOCTL_USBPRINT_VENDOR_SET_COMMAND:
					PrintServerTrace.TraceInfo("CommandConnection.HandleGetPrinterPacket: (USB Set) " + m_threadName);
					// The old replies and signal are cleared first, so the next USB get returns
					// only replies to this set. The payload is then pushed through the pipe, and
					// the method waits up to 10 seconds for a reply chunk shorter than 520 bytes.
					// The empty reply goes out whether or not the printer answered.
					m_syncedPrinterResponseQueue.Clear();
					m_commandResponseSeenSignal.Reset();
					HookCommandPipe();
					FireCommandBufferFromPrintServer(new CommandBufferFromPrintServerEventArgs(theCommandPathRequestPacket.txData));
					bool didSignal = m_commandResponseSeenSignal.WaitOne(10000, false);
					if ((didSignal == false)) {
						PrintServerTrace.TraceInfo("CommandConnection.HandleGetPrinterPacket: (USB Set) NO RESPONSE FROM PRINTER " + m_threadName);
					}
					UnhookCommandPipe();
					theCommandPathResponsePacket.rxData = null;
					theCommandPathResponsePacket.rxSize = 0;
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
				#region IOCTL_USBPRINT_VENDOR_GET_COMMAND
				case CommandPathRequestId.IOCTL_USBPRINT_VENDOR_GET_COMMAND:
					PrintServerTrace.TraceInfo("CommandConnection.HandleGetPrinterPacket: (USB Get) " + m_threadName);
					// Each get returns one queued chunk, so a reply split into several chunks
					// takes several gets. An empty queue produces REQUEST_UNAVAILABLE with no
					// payload.
					if ((m_syncedPrinterResponseQueue.Count > 0)) {
						theCommandPathResponsePacket.rxData = (byte[])m_syncedPrinterResponseQueue.Dequeue();
						theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
					} else {
						//windows opens and closes command connections everytime we send a usb get
						PrintServerTrace.TraceInfo("CommandConnection.HandleGetPrinterPacket: (USB Get) NO RESPONSE EXPECTED TO BE SENT {0}", m_threadName);
						theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.REQUEST_UNAVAILABLE;
						theCommandPathResponsePacket.rxData = null;
						theCommandPathResponsePacket.rxSize = 0;
					}
					theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
					SendCommandPathResponseBuffer(theBuffer);
					break;
				#endregion
			}
		}
		#endregion

		#region Handle Bad Request type
		/// <summary>
		/// Answers any unrecognised request type with UNSUPPORTED_TYPE, an empty payload and the
		/// request's type and id echoed.
		/// </summary>
		private void HandleBadRequestType(CommandPathRequestPacketType aCommandPathRequestPacket)
		{
			byte[] theBuffer;
			CommandPathResponsePacketType theCommandPathResponsePacket = new CommandPathResponsePacketType();
			PrintServerTrace.TraceInfo("CommandConnection.HandleBadRequestType: request Id is={0}, type is={1} " + m_threadName, aCommandPathRequestPacket.requestId, aCommandPathRequestPacket.requestType);
			theCommandPathResponsePacket.requestType = aCommandPathRequestPacket.requestType;
			theCommandPathResponsePacket.requestId = aCommandPathRequestPacket.requestId;
			theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.UNSUPPORTED_TYPE;
			theCommandPathResponsePacket.rxData = new byte[0];
			theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
			theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
			SendCommandPathResponseBuffer(theBuffer);
		}
		#endregion

		#region Handle LPQ
		/// <summary>
		/// Sends one unsolicited status frame carrying the LPQ_START id. It requires a bound
		/// session, since both the payload and the trace read m_session. The polling loop calls it
		/// with false.
		/// </summary>
		public void TransmitLpqInfo(bool indicateBusy)
		{
			CommandPathResponsePacketType theCommandPathResponsePacket;
			byte[] theBuffer;
			theCommandPathResponsePacket = AssembleAsyncLpqInfoPacket(indicateBusy);
			theBuffer = EncodeResponseBuffer(theCommandPathResponsePacket);
			SendCommandPathResponseBuffer(theBuffer);
			PrintServerTrace.TraceInfo("CommandConnection: Sending LPQ State = {0} " + m_threadName, m_session.SessionStatus.ToString());
		}


		/// <summary>
		/// Builds the header fields an unsolicited push uses, then fills the payload the same way
		/// as a requested status.
		/// </summary>
		private CommandPathResponsePacketType AssembleAsyncLpqInfoPacket(bool indicateBusy)
		{
			CommandPathResponsePacketType theCommandPathResponsePacket = new CommandPathResponsePacketType();
			theCommandPathResponsePacket.requestType = CommandPathRequestType.MicroplexCustomRequest;
			theCommandPathResponsePacket.requestId = CommandPathRequestId.IOCTL_MPLX_LPQ_INFO_REQ_START;
			theCommandPathResponsePacket.errorCode = CommandPathErrorCodeType.NO_ERROR;
			BuildAsyncLpqInfoPacket(ref theCommandPathResponsePacket, indicateBusy);
			return theCommandPathResponsePacket;
		}

		/// <summary>
		/// The payload is 10 bytes: the queue position big-endian (3 becomes 00 03), this session's
		/// status, the active session's status or this session's own when there is none, and four
		/// zero bytes. m_session is read before its null check, so a bound session is required.
		/// </summary>
		private void BuildAsyncLpqInfoPacket(ref CommandPathResponsePacketType theCommandPathResponsePacket, bool indicateBusy)
		{
			theCommandPathResponsePacket.rxData = new byte[10];
			theCommandPathResponsePacket.rxData[0] = (byte)(m_session.QueuePosition >> 8);
			theCommandPathResponsePacket.rxData[1] = (byte)(m_session.QueuePosition >> 0);
			//CLIENT
			if ((m_session != null)) {
				theCommandPathResponsePacket.rxData[2] = (byte)((ushort)m_session.SessionStatus >> 8);
				theCommandPathResponsePacket.rxData[3] = (byte)((ushort)m_session.SessionStatus >> 0);
			} else {
				theCommandPathResponsePacket.rxData[2] = 0;
				theCommandPathResponsePacket.rxData[3] = 0;
			}
			//SERVER
			if ((m_printServer.ActiveSession != null)) {
				theCommandPathResponsePacket.rxData[4] = (byte)((ushort)m_printServer.ActiveSession.SessionStatus >> 8);
				theCommandPathResponsePacket.rxData[5] = (byte)((ushort)m_printServer.ActiveSession.SessionStatus >> 0);
			} else {
				//if no active session, copy the clients session value
				theCommandPathResponsePacket.rxData[4] = (byte)((ushort)m_session.SessionStatus >> 8);
				theCommandPathResponsePacket.rxData[5] = (byte)((ushort)m_session.SessionStatus >> 0);
			}
			theCommandPathResponsePacket.rxData[6] = 0;
			theCommandPathResponsePacket.rxData[7] = 0;
			theCommandPathResponsePacket.rxData[8] = 0;
			theCommandPathResponsePacket.rxData[9] = 0;
			theCommandPathResponsePacket.rxSize = (uint)theCommandPathResponsePacket.rxData.Length;
		}
		#endregion

		#region Non-Visible variables

		/// <summary>
		/// Write callback sets this, and SendCommandPathResponseBuffer waits on it.
		/// </summary>
		private AutoResetEvent m_writeCompleteSignal;
		/// <summary>
		/// Set means no write is pending; cleared when BeginWrite is issued.
		/// </summary>
		private ManualResetEvent m_canUseBeginWriteSignal;
		/// <summary>
		/// Every read callback sets this to wake the polling loop.
		/// </summary>
		private AutoResetEvent m_readCompleteSignal;
		/// <summary>
		/// Set means no read is pending; cleared when BeginRead is issued.
		/// </summary>
		private ManualResetEvent m_canUseBeginReadSignal;
		/// <summary>
		/// Set by the read callback when a read yields no data; the loop treats that as
		/// disconnection.
		/// </summary>
		private AutoResetEvent m_zeroBytesWereReadSignal;
		private AutoResetEvent m_lpqStatusNeededSignal;
		private AutoResetEvent m_jobIsClosingSignal;
		private AutoResetEvent m_lpqTransmitedSignal;
		private AutoResetEvent m_threadDoneSignal;
		/// <summary>
		/// Set when a short printer reply chunk arrives during a USB vendor set.
		/// </summary>
		private AutoResetEvent m_commandResponseSeenSignal;

		private TcpClient m_tcpClient;
		private NetworkStream m_tcpStream;

		/// <summary>
		/// Only MainPollingLoop, the exception handlers and the bind handler change this.
		/// </summary>
		private CommandPathStateType m_commandPathCommunicationState = CommandPathStateType.Disconnected;

		//keep alive stuff
		private DateTime m_timeLastKeepAliveSent = new DateTime(0);
		private DateTime m_timeLastKeepAliveRxd = new DateTime(0);

		/// <summary>
		/// Written by Stop from another thread, and read by the loop and both I/O callbacks.
		/// </summary>
		private bool m_keepGoing;
		//these are client specified parameters for send and recv keepalives
		private uint m_keepAlivePeriodSeconds;
		/// <summary>
		/// Seconds; the loop allows this times 1500 ms without a KA_KICK from the peer.
		/// </summary>
		private uint m_keepAliveTimeoutSeconds;

		private byte[] m_rxBuffer;
		private byte[] m_commandRequestBuffer;
		/// <summary>
		/// Payload length of the frame being parsed; zero until its header is complete.
		/// </summary>
		private uint m_commandRequestTxSize;
		private Queue m_notSyncedTcpBufferQueue;
		private Queue m_syncedTcpBufferQueue;
		private Queue m_notSyncedPrinterResponseQueue;
		private Queue m_syncedPrinterResponseQueue;
		private byte[] m_rxMessageHeader;
		/// <summary>
		/// Bytes of the current frame received so far, from 0 up to 16 plus the payload length; it
		/// persists across reads.
		/// </summary>
		private uint m_rxMessageHeaderPtr;

		private byte[] m_txBuffer;

		//generic spacket buffers
		private byte[] m_sPacketBuffer;
		/// <summary>
		/// The latest BeginRead and BeginWrite results, ended at loop exit if their flags show them
		/// still pending.
		/// </summary>
		private IAsyncResult m_readAsyncResult;
		private IAsyncResult m_writeAsyncResult;

		//keep a tally of how many keepalives we send
		private uint m_keepAlivesSent = 0;

		private ushort m_sessionId;
		private IPrintServerPrivate m_printServer;
		private IPrintServerSessionPrivate m_session;
		private IDataConnectionPrivate m_dataConnection;
		private string m_threadName;
		private string m_endPointName;
		private Thread m_thread;

		#endregion

		/// <summary>
		/// Keep-alives go out at 0.7 times the peer's period; for example a 10 second period gives
		/// one every 7000 ms or more.
		/// </summary>
		private const int SEND_KEEP_ALIVE_MSEC_MULT = 700;
		/// <summary>
		/// Allows 1.5 times the peer's timeout before disconnecting; for example 20 seconds gives
		/// 30000 ms.
		/// </summary>
		private const int RECV_KEEP_ALIVE_MSEC_MULT = 1500;
		private const uint CONNECT_TILL_KEEP_ALIVE_TIMEOUT = 50;	// 50 * 100 ms polling period == 5 seconds

		// To detect redundant calls
		private bool is_disposed;
	}
}
