/*
 * Serves one client on the raw print path from a dedicated thread. ThreadStartHandler prepares the
 * stream, the packet queue and the receive buffer, then runs MainPollingLoop. MainPollingLoop
 * raises RawPathConnected first and RawPathDisconnected last. The loop starts one BeginRead at a
 * time, and RawPathReadCompleteCallback copies the received bytes into a synchronized queue and
 * wakes the loop through an AutoResetEvent. The loop passes each queued packet to the print
 * server's port-monitor event and then to DataBufferFromPrintServer subscribers. Stop clears the
 * run flag, wakes the loop and blocks until the thread reports it is done, and Dispose closes the
 * socket, the stream and the events and detaches every subscriber.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using System.IO;

using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// CRawConnection represents one client connecting on the Raw path
	/// </summary>
	internal class CRawConnection : IRawConnectionInternal, IRawConnectionPrivate, IDisposable
	{
		/// <summary>
		/// Communication state of the raw path connection
		/// </summary>
		public enum RawPathStateType
		{
			Connected,
			Disconnected
		}
		/// <summary>
		/// Thread for this connection object
		/// </summary>
		private	Thread			m_thread;
		/// <summary>
		/// Guards Dispose(bool) so cleanup runs once, whether it is reached from Dispose or from
		/// the finalizer.
		/// </summary>
		private bool			m_isDisposed = false;
		/// <summary>
		/// Result of the latest BeginRead, kept so the cleanup after the loop can end a read that
		/// is still outstanding.
		/// </summary>
		private IAsyncResult		m_readAsyncResult;
		/// <summary>
		/// Gets FireDataPacketFromPortMonitor for every packet the loop drains, so it must be set
		/// through IRawConnectionPrivate.PrintServer before data arrives.
		/// </summary>
		private IPrintServerPrivate  m_printServer;
		private TcpClient			 m_tcpClient;
		private NetworkStream		 m_tcpStream;
		/// <summary>
		/// Read by both the loop thread and the read callback. Stop clears it to end the loop, and
		/// once it is false the callback skips EndRead and reports zero bytes.
		/// </summary>
		private bool					 m_keepGoing	= false;
		/// <summary>
		/// Sized to the client's ReceiveBufferSize in ThreadStartHandler and reused by every
		/// BeginRead, which is why the callback copies each completed read out of it.
		/// </summary>
		private byte[]				 m_rxBuffer;
		private byte[]				 m_lastNibbleExchangeResponse;

		/// <summary>
		/// The callback enqueues through m_SyncedQueue, the thread-safe wrapper built over this
		/// queue, and the loop dequeues through it.
		/// </summary>
		private Queue				 m_notSyncedQueue = null;
		private Queue				 m_SyncedQueue    = null;
		private AutoResetEvent		 m_threadDoneSignal;
		private AutoResetEvent		 m_readCompleteSignal;
		private AutoResetEvent		 m_writeCompleteSignal;
		/// <summary>
		/// Manual-reset flag that is set while no BeginRead is outstanding; the loop begins a read
		/// only when it is set and resets it straight after.
		/// </summary>
		private ManualResetEvent	 m_canUseBeginReadSignal;
		private ManualResetEvent	 m_canUseBeginWriteSignal;
		/// <summary>
		/// Set by the callback when a read yields zero bytes, which the loop treats as the peer
		/// having closed the connection.
		/// </summary>
		private AutoResetEvent		 m_zeroBytesWereReadSignal;
		private String				 m_threadName;
		private String				 m_endPointName;
		/// <summary>
		/// MainPollingLoop leaves as soon as this holds Disconnected.
		/// </summary>
		private RawPathStateType		 m_rawPathCommunicationState = RawPathStateType.Disconnected;
		/// <summary>
		/// Only stored and returned through IRawConnectionPrivate.PrintServerSession.
		/// </summary>
		private IPrintServerSessionInternal	m_clientSession;

		/// <summary>
		/// event args for connected event
		/// </summary>
		public class ConnectedEventArgs : EventArgs
		{
			private CRawConnection m_theRawConnection;
			public ConnectedEventArgs( CRawConnection theRawConnection)
			{
				m_theRawConnection = theRawConnection;
			}
			public CRawConnection TheRawConnection
			{
				get{return m_theRawConnection;}
			}
		}
		/// <summary>
		/// event args for disconnected event
		/// </summary>
		internal class DisconnectedEventArgs : EventArgs
		{
			private IRawConnectionPrivate m_rawConnection;
			public DisconnectedEventArgs( IRawConnectionPrivate theRawConnection)
			{
				m_rawConnection = theRawConnection;
			}
			public IRawConnectionPrivate ThisRawConnection
			{
				get{return m_rawConnection;}
			}
		}
		public delegate void RawPathConnectedEventHandler(object sender, ConnectedEventArgs e);
		public event RawPathConnectedEventHandler		RawPathConnected;
		protected void FireRawPathConnected( ConnectedEventArgs e)
		{
			if (RawPathConnected != null) 
			{
				RawPathConnected(this,e);
			}
		}

		public delegate void RawPathDisconnectedEventHandler(object sender, DisconnectedEventArgs e);
		public event RawPathDisconnectedEventHandler	RawPathDisconnected;
		protected void FireRawPathDisconnected( DisconnectedEventArgs e)
		{
			if (RawPathDisconnected != null) 
			{
				RawPathDisconnected(this,e);
			}
		}
		public delegate void DataBufferFromPrintServerEventHandler(object sender, DataBufferFromPrintServerEventArgs e);
		public event DataBufferFromPrintServerEventHandler DataBufferFromPrintServer;
		protected void FireDataBufferFromPrintServer( DataBufferFromPrintServerEventArgs e)
		{
			if (DataBufferFromPrintServer != null) 
			{
				DataBufferFromPrintServer(this,e);
			}
		}
		/// <summary>
		/// Thread body for this connection; without a TcpClient it does nothing. The done signal is
		/// created before the loop and set after MainPollingLoop returns, which is what Stop waits
		/// for.
		/// </summary>
		public void ThreadStartHandler()
		{
			try 
			{
				if (m_tcpClient != null)
				{
					m_tcpStream = m_tcpClient.GetStream();
					m_notSyncedQueue = new Queue();
					m_SyncedQueue = Queue.Synchronized(m_notSyncedQueue);
					m_rxBuffer = new byte[ m_tcpClient.ReceiveBufferSize];
					m_threadDoneSignal = new AutoResetEvent(false);
					// Must be true before MainPollingLoop, whose while condition tests it.
					m_keepGoing = true;
					PrintServerTrace.TraceInfo("CRawConnection.ThreadStartHandler: (Connection Detected to " + m_tcpClient.Client.RemoteEndPoint.ToString() + ") " + m_threadName);
					// Replaces any EndPointName set earlier with the remote endpoint text.
					m_endPointName = m_tcpClient.Client.RemoteEndPoint.ToString();
					MainPollingLoop();
				}
				if (m_threadDoneSignal != null) m_threadDoneSignal.Set();
			}
			catch( ObjectDisposedException ode)
			{
				PrintServerTrace.TraceInfo("CRawConnection.ThreadStartHandler: object disposed exception {0} " + m_threadName, ode.Message);
			}
		}
        public CRawConnection(TcpClient tcpClient)
		{
			m_tcpClient = tcpClient;
		}
		
		/// <summary>
		///  A loop for polling tcp stream for successful reads on the raw path
		/// </summary>
		private void MainPollingLoop()
		{
			m_readCompleteSignal      = new AutoResetEvent(false);
			m_writeCompleteSignal     = new AutoResetEvent(false);
			m_canUseBeginReadSignal   = new ManualResetEvent(true);
			m_canUseBeginWriteSignal  = new ManualResetEvent(true);
			m_zeroBytesWereReadSignal = new AutoResetEvent(false);

			// Raised on this thread before the first read is started.
			FireRawPathConnected(new ConnectedEventArgs(this));
			
			// for some reason sometimes we never get into the loop, so lets check the disconnect flag every pass through.
			while ( m_tcpClient.Connected && m_keepGoing )
			{
				// if our data connection still exists, then lets see if we have data to send
				if (m_tcpStream != null && m_tcpClient.Connected)
				{
					try 
					{
						// WaitOne(0) tests the flag without blocking, so a wake-up that is not a
						// read completion (such as Stop's kick) does not start a second BeginRead
						// over a pending one.
						if (m_canUseBeginReadSignal.WaitOne(0,false))
						{
							m_readAsyncResult = m_tcpStream.BeginRead(m_rxBuffer, 0, m_rxBuffer.Length, new AsyncCallback(RawPathReadCompleteCallback), m_tcpStream);
							m_canUseBeginReadSignal.Reset();
						}
						// Blocks until the callback or Stop sets the event, and the AutoResetEvent
						// clears itself so each Set releases one pass.
						bool theResult = m_readCompleteSignal.WaitOne();
						if (theResult == true)
						{
							//clear the begin reading we know the resut was not pending
							m_canUseBeginReadSignal.Set();
							// A zero-byte read marks the path Disconnected; packets still queued
							// are not drained on this branch.
							if (m_zeroBytesWereReadSignal.WaitOne(0,false))
							{
								PrintServerTrace.TraceInfo("CRawConnection.ReadPortMonitorPacket: 0 bytes read indicates disconnection " + m_threadName);
								m_rawPathCommunicationState = RawPathStateType.Disconnected;
							}
							else
							{
								if (m_keepGoing)
								{
									// Drains every queued packet, and each array goes first to the
									// print server's port-monitor event and then to
									// DataBufferFromPrintServer subscribers.
									if (m_SyncedQueue.Count > 0)
									{
										while (m_SyncedQueue.Count > 0)
										{
											byte [] rcvPacket = (byte []) m_SyncedQueue.Dequeue();
											m_printServer.FireDataPacketFromPortMonitor(new DataPacketFromPortMonitorEventArgs(rcvPacket));
											FireDataBufferFromPrintServer(new Garderio.Emulators.CommunicationsPipe.DataBufferFromPrintServerEventArgs(rcvPacket));
										}
									}
								}
							}
						}
					}
					catch (IOException ioe) 
					{
						PrintServerTrace.TraceInfo("CRawConnection.ReadPortMonitorPacket: IOException={0} " + m_threadName, ioe.Message);	
						m_rawPathCommunicationState = RawPathStateType.Disconnected;
					}
				}
				// Both a zero-byte read and an IOException set Disconnected, and either one ends
				// the loop here.
				if (m_rawPathCommunicationState == RawPathStateType.Disconnected)
				{
					break;
				}
			}
			// add end read logic here because it was possible to get here an wait forever!
			try
			{
				// If the read flag is still reset, a BeginRead has not completed, so EndRead is
				// called to finish it before RawPathDisconnected is raised.
				if (m_readAsyncResult != null)
				{
					// are we cancelling an outstanding read?
					if (m_canUseBeginReadSignal.WaitOne(0,false))
					{}
					else
					{
						PrintServerTrace.TraceInfo("CRawConnection.MainPollingLoop: ENDING A OUTSTANDING READ ON THE STREAM " + m_threadName);
						m_tcpStream.EndRead(m_readAsyncResult);
						m_canUseBeginReadSignal.Set();
					}
				}
			}
			catch (IOException ioe) 
			{
				PrintServerTrace.TraceInfo("CRawConnection.MainPollingLoop: IOException={0} " + m_threadName, ioe.Message);	
			}			
			// fire the disconnected event
			FireRawPathDisconnected(new DisconnectedEventArgs(this));
		}
		/// <summary>
		/// This hooks a reference to thread
		/// </summary>
		public void Start(Thread thread)
		{
			// Only stores the thread reference; the thread is not started here.
			m_thread = thread;
		}
		/// <summary>
		/// Tells the polling thread to stop communicating.  
		/// </summary>
		public void Stop()
		{
			// Just signal our blocking loop to not continue polling
			m_keepGoing = false;
			// The done signal exists only once ThreadStartHandler has begun with a TcpClient;
			// otherwise Stop just clears the flag.
			if (m_threadDoneSignal != null)
			{
				// Releases the loop if it is blocked waiting for a read, so it can see m_keepGoing
				// is false.
				m_readCompleteSignal.Set();			// in case we are waiting, give it a kick.

				// Returns only after ThreadStartHandler sets the signal, which happens after
				// MainPollingLoop and RawPathDisconnected have finished.
				m_threadDoneSignal.WaitOne();		// our polling thread signals when its ok to destroy this object.
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}
		}
		/// <summary>
		/// Runs on an I/O thread when BeginRead finishes. While the flag is set, it ends the read
		/// and enqueues a copy sized to the count, so 300 bytes read gives a 300-byte array and
		/// m_rxBuffer is free for the next read. bytesRead stays 0 when stopping, when EndRead
		/// throws, or when the peer closed.
		/// </summary>
		public void RawPathReadCompleteCallback(IAsyncResult ar)
		{
			uint bytesRead=0;
			if (m_keepGoing)
			{
				try 
				{
					if (ar != null)
					{
						if (ar.IsCompleted)
						{
							bytesRead = (uint) m_tcpStream.EndRead(ar);
							byte [] rcvPacket = new byte[bytesRead];
							System.Array.Copy(m_rxBuffer, rcvPacket, bytesRead);
							m_SyncedQueue.Enqueue(rcvPacket);
						}
					}
				}
				catch(IOException ioe)
				{
					PrintServerTrace.TraceInfo("CRawConnection.RawPathReadCompleteCallback: IOException={0}", ioe.Message);
				}
				catch(NullReferenceException nre)
				{
					PrintServerTrace.TraceInfo("CRawConnection.RawPathReadCompleteCallback: NullReferenceException={0}", nre.Message);
				}
			}
			try
			{
				// The zero-bytes signal is set before the read-complete signal, so the loop finds
				// it when it wakes.
				if (bytesRead == 0)
				{
					if (m_zeroBytesWereReadSignal != null) m_zeroBytesWereReadSignal.Set();
				}
				if(m_readCompleteSignal != null) m_readCompleteSignal.Set();
			}
			catch(NullReferenceException nre)
			{
				PrintServerTrace.TraceInfo("CommandConnection.CommandPathReadCompleteCallback: NullReferenceException={0} " + m_threadName, nre.Message) ;
			}
		}

		/// <summary>
		/// Explicit interface member; reached only through an IRawConnectionPrivate reference.
		/// </summary>
		IPrintServerPrivate IRawConnectionPrivate.PrintServer 
		{
			get{return m_printServer;}
			set{m_printServer = value;}
		}
		public Thread ThreadObject
		{
			set{m_thread = value;}
			get{return m_thread;}
		}
		/// <summary>
		/// Only stored and returned here.
		/// </summary>
		public byte[] LastNibbleExchangeResponse
		{
			set{m_lastNibbleExchangeResponse = value;}
			get{return m_lastNibbleExchangeResponse;}
		}
		public string ThreadName
		{
			set{m_threadName = value;}
			get{return m_threadName;}
		}
		public string EndPointName
		{
			set{m_endPointName = value;}
			get{return m_endPointName;}
		}
		/// <summary>
		/// The cast in the setter throws InvalidCastException for a session that is not
		/// IPrintServerSessionInternal; null passes through.
		/// </summary>
		IPrintServerSessionPrivate IRawConnectionPrivate.PrintServerSession
		{
			set{m_clientSession = (IPrintServerSessionInternal) value;}
			get{return m_clientSession;}
		}		
		/// <summary>
		/// Passes false so only DisposeUnmanagedObjects runs during finalization.
		/// </summary>
		~CRawConnection()
		{
			Dispose(false);
		}
		public void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing)
				{
					DisposeManagedObjects();
				}
				DisposeUnmanagedObjects();
				m_isDisposed = true;
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
			// Cleanup is done, so the finalizer is not needed.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Closes every wait handle, the TCP client and the stream, then detaches all subscribers
		/// from the three events; it runs from the finalizer too.
		/// </summary>
		private void DisposeUnmanagedObjects()
		{
			if (m_writeCompleteSignal != null)
			{
				m_writeCompleteSignal.Close();
				m_writeCompleteSignal = null;
			}
			if (m_readCompleteSignal != null)
			{
				m_readCompleteSignal.Close();
				m_readCompleteSignal = null;
			}
			if (m_threadDoneSignal != null)
			{
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}
			if (m_zeroBytesWereReadSignal != null)
			{
				m_zeroBytesWereReadSignal.Close();
				m_zeroBytesWereReadSignal = null;
			}
			if (m_canUseBeginWriteSignal != null)
			{
				m_canUseBeginWriteSignal.Close();
				m_canUseBeginWriteSignal = null;
			}
			if (m_canUseBeginReadSignal != null)
			{
				m_canUseBeginReadSignal.Close();
				m_canUseBeginReadSignal = null;
			}
			if (m_tcpClient != null)
			{
				m_tcpClient.Close();
				m_tcpClient = null;
			}
			if (m_tcpStream != null)
			{
				m_tcpStream.Close();
				m_tcpStream = null;
			}			
			// remove our event handlers 
			if(RawPathConnected != null)
			{
				// Each handler is removed inside its own try/catch so one failed removal does not
				// stop the rest, and the event is set to null afterwards anyway.
				Delegate	[] invokeList = RawPathConnected.GetInvocationList();
				foreach (Delegate  f in invokeList)
				{
					try
					{
						this.RawPathConnected -= (RawPathConnectedEventHandler) f;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CRawConnection.DisposeUnmanagedObjects: Exception={0} ",e.Message);
					}
				}
				RawPathConnected = null;
			}
			if(RawPathDisconnected != null)
			{
				Delegate	[] invokeList = RawPathDisconnected.GetInvocationList();
				foreach (Delegate f in invokeList)
				{
					try
					{
						this.RawPathDisconnected -= (RawPathDisconnectedEventHandler) f;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CRawConnection.DisposeUnmanagedObjects: Exception={0} ",e.Message);
					}
				}
				RawPathDisconnected = null;
			}
			if(DataBufferFromPrintServer != null)
			{
				Delegate [] invokeList = DataBufferFromPrintServer.GetInvocationList();
				foreach (Delegate f in invokeList)
				{
					try
					{
						this.DataBufferFromPrintServer -= (DataBufferFromPrintServerEventHandler) f;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CRawConnection.DisposeUnmanagedObjects: Exception={0} ",e.Message);
					}
				}
				DataBufferFromPrintServer = null;
			}
		}
		/// <summary>
		/// Only drops the receive buffer reference.
		/// </summary>
		private void DisposeManagedObjects()
		{
			if (m_rxBuffer != null)
			{
				m_rxBuffer = null;
			}
		}
	}
}
