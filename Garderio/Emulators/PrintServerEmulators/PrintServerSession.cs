/*
 * Emulates the receiving side of a raw print server: CPrintServerSession holds one job's state and
 * CRawConnectionManager accepts TCP clients and turns each into a connection with its own session.
 * A session collects data buffers pushed by the print server's DataPacketFromPortMonitor event
 * into a synchronized list. It keeps a status guarded by an auto-reset event used as a lock, and
 * sets signals when packets arrive or its paths disconnect. The manager's thread runs
 * ThreadStartHandler, which builds its queues and enters MainPollingLoop; that loop accepts one
 * client at a time, spins it onto a background thread, and drains connect/disconnect events that
 * connection threads enqueue. On disconnect the manager unhooks the session, reports the job
 * complete with the session's buffers, joins the connection thread and disposes the connection.
 */
using System;
using System.Threading;
using System.Collections;

namespace Garderio.Emulators.PrintServerEmulators
{
	#region CPrintServerSession class implementation

	//
	// class CPrintServerSession
	//
	// This class contains details about one
	// job request encounter. This includes
	// socket I/O objects and org/dest names, etc.
	//
	internal class CPrintServerSession : IPrintServerSessionInternal, IPrintServerSessionPublic, IPrintServerSessionPrivate, IDisposable
	{
		#region Ctors

		//
		// ctor
		//
		internal CPrintServerSession(IDataConnectionPrivate dataConnection, ushort sessionId)
		{
			// Subscribing here means DataPathDisconnectedEventHandler sets the data-path signal
			// when this connection drops; the handler unsubscribes itself.
			m_dataConnection = dataConnection;
			m_dataConnection.Disconnected += new DataPathDisconnectedEventHandler(DataPathDisconnectedEventHandler);
			m_sessionId = sessionId;

			// Shared by both constructors; it must run before the status or buffer members are
			// used, because they stay null until then.
			ConstructorCommon();
		}

		//
		// ctor
		//
		public CPrintServerSession()
		{
			// Used by SpinRawConnection: leaves the data connection null and the session id 0, so
			// no data-path disconnect subscription exists.
			ConstructorCommon();
		}

		#endregion

		#region Constructor common init code

		//
		// ConstructorCommon
		//
		private void ConstructorCommon()
		{
			// All adds go through the synchronized wrapper, which is also what Buffers exposes.
			m_buffers				= new ArrayList();
			m_buffersSync			= ArrayList.Synchronized( m_buffers );

			// Starts signaled because it serves as a lock for m_sessionStatus: WaitOne takes it,
			// Set releases it, and the auto-reset lets only one thread in at a time.
			m_sessionStatusAvailableSignal	= new AutoResetEvent(true);
			m_dataPathPacketSeenSignal	= new AutoResetEvent(false);

			// Goes through the property, so the lock event above must already exist; no listeners
			// can be attached yet, so no handler runs.
			SessionStatus = PrintServerSessionStatusType.idle;

			// Start unsignaled so waiters block until the matching disconnect handler sets them.
			m_dataPathDisconnectedSignal		= new AutoResetEvent(false);
			m_commandPathDisconnectedSignal		= new AutoResetEvent(false);

			m_asyncLpqInfo				= false;

			m_wasCanceled				= false;
		}

		#endregion

		#region Properties

		//
		// DataConnection
		//
		public IDataConnectionInternal DataConnection
		{
			get		{ return (IDataConnectionInternal) m_dataConnection;		}
			// Replacing the connection does not move the Disconnected subscription made in the
			// constructor.
			set		{ m_dataConnection = value;		}
		}

		//
		// CommandConnection
		//
		public ICommandConnectionInternal CommandConnection
		{
			get		{ return (ICommandConnectionInternal) m_commandConnection;	}
			set		{ m_commandConnection = value;	}
		}

		//
		// PrintServer
		//
		IPrintServerPrivate IPrintServerSessionPrivate.PrintServer
		{
			get		{ return m_printServer;	}
			set		{ m_printServer = value;	}
		}

		//
		// SessionId
		//
		public ushort SessionId
		{
			get		{ return m_sessionId;	}
			set		{ m_sessionId = value;	}
		}

		//
		// QueuePosition
		//
		public ushort QueuePosition
		{
			get
			{
				return m_queuePosition;
			}

			set
			{
				// Fires only on a real change to a nonzero value: 3 to 3 does nothing, 3 to 0 is
				// stored silently, 0 to 2 fires.
				if( m_queuePosition != value )
				{
					m_queuePosition = value;

					if( m_queuePosition != 0 )
					{
						FireQueuePositionChanged( new PrintServerQueuePositionChangedEventArgs(this) );
					}
				}
			}
		}
	
		//
		// SessionStatus
		//
		public PrintServerSessionStatusType SessionStatus
		{
			get
			{
				PrintServerSessionStatusType retVal;

				//
				// This is needed because there is a turf battle over
				// this variable
				//
				if( m_sessionStatusAvailableSignal != null )
				{
					// Lock taken and released around the read; after DisposeUnmanagedObjects nulls
					// the event, the getter reports jobsent without reading the field.
					m_sessionStatusAvailableSignal.WaitOne();
					retVal = m_sessionStatus;
					m_sessionStatusAvailableSignal.Set();
				}
				else
				{
					retVal = PrintServerSessionStatusType.jobsent;
				}

				return retVal;
			}

			set
			{
				//
				// This is needed because there is a turf battle over
				// this variable
				//
				if( m_sessionStatusAvailableSignal != null )
				{
					// The lock is released before firing, so a handler that reads SessionStatus on
					// the same thread does not block forever on the non-reentrant event. After
					// disposal a set is ignored.
					m_sessionStatusAvailableSignal.WaitOne();

					if( m_sessionStatus != value )
					{
						m_sessionStatus = value;
						m_sessionStatusAvailableSignal.Set();
						FireStatusChanged( new PrintServerSessionStatusChangedEventArgs(this) );
					}
					else
					{
						m_sessionStatusAvailableSignal.Set();
					}
				}
			}
		}

		//
		// AsyncLpqInfo
		//
		public bool AsyncLpqInfo
		{
			get		{ return m_asyncLpqInfo;	}
			set		{ m_asyncLpqInfo = value;	}
		}

		//
		// WasCanceled
		//
		public bool WasCanceled
		{
			get		{ return m_wasCanceled;		}
			set		{ m_wasCanceled = value;	}
		}

		//
		// Buffers
		//
		public ArrayList Buffers
		{
			// Returns the synchronized wrapper; the setter replaces only the wrapper, and
			// m_buffers keeps the original list.
			get		{ return m_buffersSync;		}
			set		{ m_buffersSync = value;	}
		}

		//
		// NoSendSyslog
		//
		public bool NoSendSyslog
		{
			get		{ return m_noSendSyslog;	}
			set		{ m_noSendSyslog = value;	}
		}

		//
		// DataPathPacketSeenSignal
		//
		public AutoResetEvent DataPathPacketSeenSignal
		{
			// Exposed so other code can WaitOne on it; each Set wakes one waiter and then resets.
			get		{ return m_dataPathPacketSeenSignal;	}
			set		{ m_dataPathPacketSeenSignal = value;	}
		}

		//
		// DataPathDisconnectedSignal
		//
		public AutoResetEvent DataPathDisconnectedSignal
		{
			get		{ return m_dataPathDisconnectedSignal;	}
			set		{ m_dataPathDisconnectedSignal = value;	}
		}

		//
		// CommandPathDisconnectedSignal
		//
		public AutoResetEvent CommandPathDisconnectedSignal
		{
			get		{ return m_commandPathDisconnectedSignal;	}
			set		{ m_commandPathDisconnectedSignal = value;	}
		}

		#endregion

		#region Delegates

		//
		// PrintServerSessionStatusChanged
		//
		public event PrintServerSessionStatusChangedEventHandler PrintServerSessionStatusChanged;

		/// <summary>
		/// Runs handlers synchronously on the caller's thread, with this session as sender.
		/// </summary>
		protected void FireStatusChanged( PrintServerSessionStatusChangedEventArgs evStateChanged ) 
		{
			if( PrintServerSessionStatusChanged != null )
			{
				PrintServerSessionStatusChanged( this, evStateChanged );
			}
		}

		//
		// QueuePositionChanged
		//
		public event PrintServerQueuePositionChangedEventHandler QueuePositionChanged;

		protected void FireQueuePositionChanged(PrintServerQueuePositionChangedEventArgs evQueuePositionChanged ) 
		{
			if( QueuePositionChanged != null )
			{
				QueuePositionChanged( this, evQueuePositionChanged );
			}
		}

		#endregion

		#region Event handlers

		//
		// DataPacketReceivedEventHandler
		//
		public void DataPacketReceivedEventHandler( object sender, DataPacketFromPortMonitorEventArgs dataPathPacketReceivedArgs )
		{
			// The buffer is added before the signal is set, so a thread woken by the signal finds
			// it in the list. Both null checks cover calls after disposal.
			if( m_buffersSync != null )
			{
				m_buffersSync.Add( dataPathPacketReceivedArgs.Buffer );
			}

			if( m_dataPathPacketSeenSignal != null )
			{
				m_dataPathPacketSeenSignal.Set();
			}		
		}

		//
		// DataPathDisconnectedEventHandler
		//
		public void DataPathDisconnectedEventHandler(object sender, DataPathDisconnectedEventArgs evDataPathDisconnected)
		{
			// Unsubscribes from the connection carried in the args, so later disconnects from it
			// are not handled here.
			evDataPathDisconnected.ThisDataConnection.Disconnected -= new DataPathDisconnectedEventHandler(DataPathDisconnectedEventHandler);
			if( m_dataPathDisconnectedSignal != null )
			{
				m_dataPathDisconnectedSignal.Set();
			}		
		}

		//
		// CommandPathDisconnectedEventHandler
		//
		public void CommandPathDisconnectedEventHandler(object sender, CommandPathDisconnectedEventArgs evCommandPathDisconnected)
		{
			// Also drops the command connection, so CommandConnection reads null after a
			// disconnect.
			evCommandPathDisconnected.TheCommandConnection.Disconnected -= new CommandPathDisconnectedEventHandler(CommandPathDisconnectedEventHandler);
			m_commandConnection = null;
			if( m_commandPathDisconnectedSignal != null )
			{
				m_commandPathDisconnectedSignal.Set();
			}
		}
		
 		#endregion

		#region Private data

		private ushort							m_sessionId;
		private PrintServerSessionStatusType	m_sessionStatus;
		private AutoResetEvent					m_sessionStatusAvailableSignal;
		private AutoResetEvent					m_dataPathPacketSeenSignal;
		private AutoResetEvent					m_dataPathDisconnectedSignal;
		private AutoResetEvent					m_commandPathDisconnectedSignal;
		private ushort							m_queuePosition;
		private bool							m_asyncLpqInfo;
		private bool							m_wasCanceled;
		private bool							m_noSendSyslog;
		private ArrayList						m_buffers;
		private ArrayList						m_buffersSync;
		private IDataConnectionPrivate			m_dataConnection;
		private ICommandConnectionPrivate		m_commandConnection;
		private IPrintServerPrivate				m_printServer;

		#endregion

		#region IDisposable Members

		private bool is_disposed;

		~CPrintServerSession()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// is_disposed makes repeat calls do nothing; the finalizer passes false, so only event
		/// closing and listener unhooking run there.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (!is_disposed)
			{
				if (disposing)
				{
					DisposeManagedObjects();
				}
				DisposeUnmanagedObjects();
				is_disposed = true;
			}
		}

		#endregion

		#region IDisposable Forwarding Methods

		public virtual void DisposeUnmanagedObjects()
		{
			if (m_sessionStatusAvailableSignal != null)
			{
				m_sessionStatusAvailableSignal.Close();
				m_sessionStatusAvailableSignal = null;
			}

			if (m_dataPathPacketSeenSignal != null)
			{
				m_dataPathPacketSeenSignal.Close();
				m_dataPathPacketSeenSignal = null;
			}

			if (m_dataPathDisconnectedSignal != null)
			{
				m_dataPathDisconnectedSignal.Close();
				m_dataPathDisconnectedSignal = null;
			}

			if (m_commandPathDisconnectedSignal != null)
			{
				m_commandPathDisconnectedSignal.Close();
				m_commandPathDisconnectedSignal = null;
			}

			//
			// Unhook all queue position listeners
			//
			if (QueuePositionChanged != null)
			{
				// Each entry in the invocation list is removed one by one, with failures traced
				// and skipped; the field is then cleared regardless.
				foreach (Delegate queueDelegate in QueuePositionChanged.GetInvocationList())
				{
					PrintServerQueuePositionChangedEventHandler queueHandler = (PrintServerQueuePositionChangedEventHandler) queueDelegate;
					try
					{
						QueuePositionChanged -= queueHandler;
					}
					catch (Exception ex)
					{
						PrintServerTrace.TraceInfo( "CPrintServerSession.DisposeUnmanagedObjects: Exception={0} ", ex.Message );
					}
				}
				QueuePositionChanged = null;
			}

			//
			// Unhook all status listeners
			//
			if (PrintServerSessionStatusChanged != null)
			{
				foreach (Delegate statusDelegate in PrintServerSessionStatusChanged.GetInvocationList())
				{
					PrintServerSessionStatusChangedEventHandler statusHandler = (PrintServerSessionStatusChangedEventHandler) statusDelegate;
					try
					{
						PrintServerSessionStatusChanged -= statusHandler;
					}
					catch (Exception ex)
					{
						PrintServerTrace.TraceInfo( "CPrintServerSession.DisposeUnmanagedObjects: Exception={0} ", ex.Message );
					}
				}
				PrintServerSessionStatusChanged = null;
			}
		}

		public virtual void DisposeManagedObjects()
		{
			// Only drops references to the buffer lists; listeners holding Buffers keep their own
			// reference.
			if (m_buffersSync != null)
			{
				m_buffersSync = null;
			}

			if (m_buffers != null)
			{
				m_buffers = null;
			}

			// Requires PrintServer to have been set before Dispose(true), since the unhook
			// dereferences it.
			m_printServer.DataPacketFromPortMonitor -= new DataPacketFromPortMonitorEventHandler(DataPacketReceivedEventHandler);
		}

		#endregion
	}

	#endregion

	#region CRawConnectionManager class implementation

	//
	// class CRawConnectionManager
	//
	internal class CRawConnectionManager: IRawConnectionManagerInternal, IRawConnectionManagerPrivate, IDisposable
	{
		#region Enumerations

		/// <summary>
		/// Kinds of incidents that connection threads hand to the polling loop.
		/// </summary>
		public enum MainPollingEventsSeenType
		{
			CONNECTION_SEEN,
			DISCONNECT_SEEN
		}
	
		#endregion

		#region Nested types

		/// <summary>
		/// Pairs an incident kind with the connection it concerns, so MainPollingLoop can dispatch
		/// it.
		/// </summary>
		public class MainPollingEventEncapsulationType
		{
			private MainPollingEventsSeenType	m_eventSeen;
			private object						m_objectMarriedToEvent;

			public MainPollingEventEncapsulationType( MainPollingEventsSeenType theEvent, object theObject )
			{
				m_eventSeen			= theEvent;
				m_objectMarriedToEvent	= theObject;
			}

			public MainPollingEventsSeenType EventSeen
			{
				get		{ return m_eventSeen;				}
			}

			public object ObjectMarriedToEvent
			{
				get		{ return m_objectMarriedToEvent;	}
			}
		}

		#endregion

		#region Ctors & Dtors

		//
		// Start
		//
		public void Start(Thread thread)
		{
			// Only records the thread; starting it is left to the caller.
			m_thread = thread;
		}

		//
		// ThreadStartHandler
		//
		public void ThreadStartHandler()
		{
			// Runs on the manager's own thread. The endpoint, signals, event queue and connection
			// list stay null until this point, so Stop must not be called before this has started.
			m_endPoint = new System.Net.IPEndPoint(m_IPAddress, m_portNumber);
			m_threadDoneSignal = new AutoResetEvent(false);
			m_mainPollingSignal	= new AutoResetEvent(false);

			//
			// Make empty queue for storing eveNts
			//
			m_notSyncedEventQueue	= new Queue();	
			m_syncedEventQueue 		= Queue.Synchronized( m_notSyncedEventQueue );
			m_syncedEventQueue.Clear();

			//
			// Make a (synchronized) array list object to store our connections in
			//
			m_notSyncedConnectionList	= new ArrayList();	
			m_syncedConnectionList		= ArrayList.Synchronized(m_notSyncedConnectionList);

			//
			// Main polling loop
			//
			m_keepGoing = true;
			// Blocks until m_keepGoing turns false; the done signal set afterwards is what Stop
			// waits on.
			MainPollingLoop();

			if( m_threadDoneSignal != null )
			{
				m_threadDoneSignal.Set();
			}
		}

		//
		// Stop
		//
		public void Stop()
		{
			//
			// End the Print To Port thread loop
			//
			m_keepGoing = false;

			// Wakes the up-to-5-second wait in LookForConnection so the loop sees the cleared flag
			// promptly.
			if( m_connectionCompleteSignal != null )
			{
				m_connectionCompleteSignal.Set();
			}

			// Blocks until ThreadStartHandler has left the loop and the listener is stopped.
			m_threadDoneSignal.WaitOne();
			PrintServerTrace.TraceInfo( "CRawConnectionManager: MainPollingLoop stopped" );

			m_threadDoneSignal.Close();
			m_threadDoneSignal = null;
		
			// Stops connections still recorded; ones that already disconnected were removed from
			// the list by RawPathDisconnectedEventHandler.
			foreach( IRawConnectionPrivate rawConnectionObject in m_syncedConnectionList )
			{
				rawConnectionObject.Stop();
			}
		}

		#region Delegates

		public delegate void ObjectCreationDelegate();

		#endregion

		//
		// ctor
		//
		public CRawConnectionManager( ObjectCreationDelegate del, int portNumber, IPrintServerInternal printServer, string ipAddress )
		{
			// IPAddress.Parse throws FormatException for a string that is not a valid address.
			m_IPAddress				= System.Net.IPAddress.Parse(ipAddress);
			m_printServer			= printServer;

			// The listening port is offset from the given number; for example 5 gives 3705.
			m_portNumber			= portNumber + 3700;
			m_mainThreadObjectCreationDelegate	= del;

			// Invoked synchronously, after all fields above are set.
			m_mainThreadObjectCreationDelegate();
		}

		#endregion

		#region Method properties

		//
		// PortNumber
		//
		public int PortNumber
		{
			get						{ return m_portNumber;	}
		}

		//
		// Thread
		//
		public Thread Thread
		{
			get						
			{ 
				return m_thread;			
			}

			set
			{
				m_thread = value;			
			}
		}

		#endregion

		#region Connection methods

		//
		// RawPathConnectionCompleteCallback
		//
		public void RawPathConnectionCompleteCallback(IAsyncResult ar)
		{
			// Only a completed accept while still running is finished. The client goes into a
			// shared field, then the accept gate reopens and the loop is woken to spin it.
			if( m_keepGoing == true && ar != null && ar.IsCompleted == true )
			{
				m_tcpClient = m_tcpListener.EndAcceptTcpClient(ar);

				if( m_canUseBeginAcceptSignal != null )
				{
					m_canUseBeginAcceptSignal.Set();
				}

				if( m_connectionCompleteSignal != null )
				{
					m_connectionCompleteSignal.Set();
				}
			}
		}

		//
		// LookForConnection
		//
		private void LookForConnection()
		{
			if( m_keepGoing == true )
			{
				//
				// Look for a connection to the virtual port
				//
				if( m_canUseBeginAcceptSignal.WaitOne( 0, false) )
				{
					m_canUseBeginAcceptSignal.Reset();
					m_tcpListener.BeginAcceptTcpClient(new AsyncCallback(RawPathConnectionCompleteCallback), m_tcpListener);
				}

				// Waits up to 5000 ms; on timeout the loop drains queued events and comes back.
				// The m_keepGoing check keeps a wake-up from Stop from spinning a connection.
				if( m_connectionCompleteSignal.WaitOne( 5000, false ) && m_keepGoing )
				{
					SpinRawConnection();
				}
			}
		}

		#endregion

		#region MainPollingLoop

		//
		// MainPollingLoop
		//
		private void MainPollingLoop()
		{
			m_tcpListener = new System.Net.Sockets.TcpListener(m_endPoint);
			// The listen backlog comes from the print server's MaxConnections.
			m_tcpListener.Start( m_printServer.MaxConnections);

			m_connectionCompleteSignal = new AutoResetEvent(false);
			// Starts open so the first LookForConnection issues an accept.
			m_canUseBeginAcceptSignal = new ManualResetEvent(true);

			//
			// Start polling loop
			//
			while(m_keepGoing == true)
			{
				//
				// Look for a connection to the virtual port
				//
				LookForConnection();

				//
				// Check for event generated incidents
				//
				while( m_syncedEventQueue.Count != 0 )
				{
					MainPollingEventEncapsulationType theEventEncapsulation = (MainPollingEventEncapsulationType) m_syncedEventQueue.Dequeue();

					switch( theEventEncapsulation.EventSeen )
					{
						case MainPollingEventsSeenType.CONNECTION_SEEN:
							RawPathConnectedIncidentHandler( (IRawConnectionPrivate) theEventEncapsulation.ObjectMarriedToEvent );
							break;

						case MainPollingEventsSeenType.DISCONNECT_SEEN:
							RawPathDisconnectedIncidentHandler((IRawConnectionPrivate) theEventEncapsulation.ObjectMarriedToEvent);
							break;
					}

					theEventEncapsulation = null;
				}
			} // while

			// Reached only after Stop clears m_keepGoing; the listener is stopped here, on the
			// thread that started it.
			m_connectionCompleteSignal.Close();
			m_connectionCompleteSignal = null;

			m_tcpListener.Stop();
			m_tcpListener = null;
		}

		#endregion

		#region Spin packet routing

		//
		// SpinRawConnection
		//
		private void SpinRawConnection()
		{
			IRawConnectionPrivate theRawConnection;

			//
			// Make a CRawPrinterConnection object for this connection
			//
			theRawConnection = new CRawConnection(m_tcpClient);

			//
			// Marry connection to it's associated print server session
			//
			IPrintServerSessionPrivate thePrintServerSession = new CPrintServerSession();
			// The session gets the same print server as the connection, which its
			// DisposeManagedObjects relies on to unhook itself.
			theRawConnection.PrintServerSession = thePrintServerSession;

			//
			// Marry the connection to this print server
			//
			theRawConnection.PrintServer = m_printServer;

			//
			// Marry the print server session to this print server
			//
			thePrintServerSession.PrintServer = m_printServer;

			theRawConnection.RawPathConnected += new CRawConnection.RawPathConnectedEventHandler(RawPathConnectedEventHandler);
			theRawConnection.RawPathDisconnected += new CRawConnection.RawPathDisconnectedEventHandler(RawPathDisconnectedEventHandler);
			// Every spun session is added to the print server's packet event until
			// RawPathDisconnectedIncidentHandler removes it.
			theRawConnection.PrintServer.DataPacketFromPortMonitor += new DataPacketFromPortMonitorEventHandler(thePrintServerSession.DataPacketReceivedEventHandler);
			((CRawConnection)theRawConnection).DataBufferFromPrintServer += new CRawConnection.DataBufferFromPrintServerEventHandler(m_printServer.CommunicationPipe.DataBufferFromPrintServerEventHandler);

			//
			// Make new thread for this connection
			//
			Thread theThread = new Thread(new ThreadStart(theRawConnection.ThreadStartHandler));
			// The thread is recorded before it runs. Its name carries the listening port, so all
			// connections from one manager share a name such as RawConnection_3705; it is a
			// background thread, so it does not keep the process alive.
			theRawConnection.Start(theThread);
			theThread.Name = "RawConnection_" + m_portNumber;
			theThread.IsBackground = true;
			theRawConnection.ThreadName = theThread.Name;
			theThread.Start();
		}

		#endregion

		#region EventHandlers

		//
		// RawPathConnectedEventHandler
		//
		private void RawPathConnectedEventHandler(object sender, CRawConnection.ConnectedEventArgs e)
		{
			// Runs on the connection's thread: the connection is recorded, and the incident is
			// queued for the polling loop to handle.
			m_syncedConnectionList.Add( e.TheRawConnection );

			MainPollingEventEncapsulationType theEventEncapsulation
				= new MainPollingEventEncapsulationType(	MainPollingEventsSeenType.CONNECTION_SEEN,	e.TheRawConnection);

			m_syncedEventQueue.Enqueue(theEventEncapsulation);
			m_mainPollingSignal.Set();
		}

		//
		// RawPathConnectedIncidentHandler
		//
		private void RawPathConnectedIncidentHandler(IRawConnectionPrivate rawConnection)
		{
			// Once the connected incident is handled, further Connected events from this
			// connection are no longer queued.
			rawConnection.RawPathConnected -= new CRawConnection.RawPathConnectedEventHandler(RawPathConnectedEventHandler);
			PrintServerTrace.TraceInfo( "CRawConnectionManager: RawPathConnectedIncidentHandler - Thread name={0}, Connection {1}", rawConnection.ThreadName, rawConnection.EndPointName );
		}

		//
		// RawPathDisconnectedEventHandler
		//
		private void RawPathDisconnectedEventHandler(object sender, CRawConnection.DisconnectedEventArgs e)
		{
			//
			// Remove our record of the connection
			//
			m_syncedConnectionList.Remove( e.ThisRawConnection );

			MainPollingEventEncapsulationType theEventEncapsulation
				= new MainPollingEventEncapsulationType(	MainPollingEventsSeenType.DISCONNECT_SEEN,	e.ThisRawConnection);

			m_syncedEventQueue.Enqueue(theEventEncapsulation);
			m_mainPollingSignal.Set();
		}

		//
		// RawPathDisconnectedIncidentHandler
		//
		private void RawPathDisconnectedIncidentHandler( IRawConnectionPrivate rawConnection )
		{
			PrintServerTrace.TraceInfo( "CRawConnectionManager: RawPathDisconnectedIncidentHandler - Thread name={0}, Connection {1}", rawConnection.ThreadName, rawConnection.EndPointName );

			// Captured before Dispose so the final trace can still name the thread.
			string theThreadName = rawConnection.ThreadName;

			//
			// Stop reciveing event from this dead session
			//
			rawConnection.PrintServer.DataPacketFromPortMonitor -= new DataPacketFromPortMonitorEventHandler(rawConnection.PrintServerSession.DataPacketReceivedEventHandler);

			//
			// Fire event to client stating that a job completed for this printer instance
			//
			m_printServer.FirePrintServerJobComplete( new PrintServerJobCompleteEventArgs( rawConnection.PrintServerSession.Buffers ) );
			rawConnection.RawPathDisconnected -= new CRawConnection.RawPathDisconnectedEventHandler(RawPathDisconnectedEventHandler);

			//
			// Do an orderly shutdown
			//
			rawConnection.ThreadObject.Join();
			rawConnection.Dispose();
			GC.Collect();
			
			PrintServerTrace.TraceInfo( "CRawConnectionManager: RawPathDisconnectedIncidentHandler {0} DISTROYED", theThreadName );
		}

		#endregion

		#region Private data

		private bool						m_keepGoing;
		private AutoResetEvent				m_connectionCompleteSignal;
		private AutoResetEvent				m_mainPollingSignal;
		private AutoResetEvent				m_threadDoneSignal;
		private ManualResetEvent			m_canUseBeginAcceptSignal;
		private Queue						m_notSyncedEventQueue;
		private Queue						m_syncedEventQueue;
		private ArrayList					m_notSyncedConnectionList;
		private ArrayList					m_syncedConnectionList;
		private Thread						m_thread;
		private System.Net.Sockets.TcpClient		m_tcpClient;
		private System.Net.Sockets.TcpListener		m_tcpListener;
		private	System.Net.IPEndPoint				m_endPoint;
		private	System.Net.IPAddress				m_IPAddress;
		private int							m_portNumber;
		private IPrintServerPrivate m_printServer;

		#endregion

		#region IDisopsable Members

		private bool is_disposed;
		private CRawConnectionManager.ObjectCreationDelegate m_mainThreadObjectCreationDelegate;

		/// <summary>
		/// The finalizer passes false, so only the wait handles are closed there.
		/// </summary>
		~CRawConnectionManager()
		{
			Dispose(false);
		}

		public void Dispose(bool disposing)
		{	
			if (!is_disposed)
			{
				if (disposing)
				{
					DisposeManagedObjects();
				}
				DisposeUnmanagedObjects();
				is_disposed = true;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion

		#region IDispsable Forwarding Methods

		/// <summary>
		/// Closes every wait handle still held, including the accept gate, which MainPollingLoop
		/// never closes.
		/// </summary>
		private void DisposeUnmanagedObjects()
		{ 
			if (m_connectionCompleteSignal != null)
			{
				m_connectionCompleteSignal.Close();
				m_connectionCompleteSignal = null;
			}

			if (m_mainPollingSignal != null)
			{
				m_mainPollingSignal.Close();
				m_mainPollingSignal = null;
			}

			if (m_threadDoneSignal != null)
			{
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}

			if (m_canUseBeginAcceptSignal != null)
			{
				m_canUseBeginAcceptSignal.Close();
				m_canUseBeginAcceptSignal = null;
			}
		}

		/// <summary>
		/// Only drops references to the queues and lists; connections in them are not stopped here.
		/// </summary>
		private void DisposeManagedObjects()
		{ 
			if (m_syncedEventQueue != null)
			{
				m_syncedEventQueue = null;
			}

			if (m_notSyncedEventQueue != null)
			{
				m_notSyncedEventQueue = null;
			}

			if (m_syncedConnectionList != null)
			{
				m_syncedConnectionList = null;
			}

			if (m_notSyncedConnectionList != null)
			{
				m_notSyncedConnectionList = null;
			}
		}

	#endregion
	}

	#endregion // CRawConnectionManager class implementation
}
