namespace Garderio.Emulators.PrintServerEmulators
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;
    
    /// <summary>
    /// This event arg is used when a data connection disconnects to find out data details about the object.
    /// </summary>
    public class DataPathDisconnectedEventArgs : EventArgs
    {
        /// <summary>
        /// The object data.
        /// </summary>
        private IDataConnectionInternal m_dataConnection;
        
        /// <summary>
        /// DataPathDisconnectedEventArgs constructor.
        /// </summary>
        /// <param name="theDataConnection"> The data connection.</param>
        internal DataPathDisconnectedEventArgs(IDataConnectionInternal theDataConnection)
        {
            this.m_dataConnection = theDataConnection;
        }
        
        /// <summary>
        /// Returns the owning object data details when a disconnect method
        /// is called.
        /// </summary>
        internal IDataConnectionInternal ThisDataConnection
        {
            get { return this.m_dataConnection; }
        }
    }
    
    /// <summary>
    /// This event arg is used when a data connection connects to find out data details about the object.
    /// </summary>
    public class DataPathConnectedEventArgs : EventArgs
    {
        /// <summary>
        /// m_theDataconnection
        /// </summary>
        private CDataConnection m_theDataConnection;
        
        /// <summary>
        /// DataPathConnectedEventArgs constructor.
        /// </summary>
        /// <param name="theDataConnection"> The data connection.</param>
        internal DataPathConnectedEventArgs(CDataConnection theDataConnection)
        {
            this.m_theDataConnection = theDataConnection;
        }
        
        /// <summary>
        /// Returns the owning object data details when a connect method
        /// is called.
        /// </summary>
        internal CDataConnection TheDataConnection
        {
            get { return this.m_theDataConnection; }
        }
    }
    
    /// <summary>
    /// This class manages Data Connection opened by internal objects.
    /// </summary>
    public class CDataConnectionManager : IDataConnectionManagerInternal, IDataConnectionManagerPublic, IDataConnectionManagerPrivate, IDisposable
    {
        #region Private member variables
        /// <summary>
        /// Thread allowed to run for this many seconds after a Stop() call.
        /// </summary>
        private const int STOP_TIMEOUT = 5;
        
        /// <summary>
        /// Every Data Connection will have a sequential number. Starts at 1.
        /// </summary>
        private const ushort SESSION_SEED = 1;
        
        /// <summary>
        /// The Auto event for the main polling loop.
        /// </summary>
        private AutoResetEvent m_connectionCompleteSignal;
        
        /// <summary>
        /// The main polling Autoevent.
        /// </summary>
        private AutoResetEvent m_mainPollingSignal;
        
        /// <summary>
        /// This auto event will let the class know another thread is done with the 
        /// thread this object returns.
        /// </summary>
        private AutoResetEvent m_threadDoneSignal;
        
        /// <summary>
        /// Can use the begin accept.
        /// </summary>
        private ManualResetEvent m_canUseBeginAcceptSignal;
        
        /// <summary>
        /// Event queue to communicate between objects.
        /// </summary>
        private Queue m_notSyncedEventQueue;
        
        /// <summary>
        /// Synced Event queue to communicate between objects.
        /// </summary>
        private Queue m_syncedEventQueue;
        
        /// <summary>
        /// To know about all the outstanding data connections verified
        /// by the caller of the constructor.
        /// </summary>
        private ArrayList m_notSyncedConnectionList;
        
        /// <summary>
        /// To know about all the outstanding data connections verified
        /// by the caller of the constructor.
        /// </summary>
        private ArrayList m_syncedConnectionList;
        
        /// <summary>
        /// Private flag that was the object disposed.
        /// </summary>
        private bool m_isDisposed;
        
        /// <summary>
        /// A pointer to the current thread.
        /// </summary>
        private Thread m_thread;
        
        /// <summary>
        /// The accepted client connections waiting for their Data Connection.
        /// </summary>
        private Queue m_acceptedClients = Queue.Synchronized(new Queue());
        
        /// <summary>
        /// The listener for Data Connection related sockets connections.
        /// </summary>
        private TcpListener m_tcpListener;
        
        /// <summary>
        /// The end point the listener is bound to.
        /// </summary>
        private IPEndPoint m_endPoint;
        
        /// <summary>
        /// Assigns session IDs to sub-objects.
        /// </summary>
        private ushort m_sessionId;
        
        /// <summary>
        /// The IP address the Listener will be connect to.
        /// </summary>
        private IPAddress m_IPAddress;
        
        /// <summary>
        /// The port number the Listener will be connect to.
        /// </summary>
        private Int32 m_portNumber;
        
        /// <summary>
        /// Short cut rather than getter from m_session.Parent.
        /// </summary>
        private IPrintServerPrivate m_printServer;
        
        /// <summary>
        /// The variable that runs the main polling loop.
        /// </summary>
        private bool m_keepGoing;
        
        /// <summary>
        /// This delegate will create the client.
        /// </summary>
        private ObjectCreationDelegate m_mainThreadObjectCreationDelegate;
        #endregion
                
        #region Public methods for DataConnectionManager
        /// <summary>
        /// Makes sure we hold a copy of our created thread.
        /// </summary>
        /// <param name="thread">The thread.</param>
        public void Start(Thread thread)
        {
            this.m_thread = thread;
        }
        
        /// <summary>
        /// This methods gets called when the main thread is started by the constructor.
        /// </summary>
        public void ThreadStartHandler()
        {
            this.m_sessionId = SESSION_SEED;
            this.m_endPoint = new IPEndPoint(this.m_IPAddress, this.m_portNumber);
                
            this.m_threadDoneSignal = new AutoResetEvent(false);
            
            this.m_mainPollingSignal = new AutoResetEvent(false);
            
            this.m_notSyncedEventQueue = new Queue();
            this.m_syncedEventQueue = Queue.Synchronized(this.m_notSyncedEventQueue);
            this.m_syncedEventQueue.Clear();
            
            this.m_notSyncedConnectionList = new ArrayList();
            this.m_syncedConnectionList = ArrayList.Synchronized(this.m_notSyncedConnectionList);
            
            this.m_keepGoing = true;
            
            this.MainPollingLoop();
            
            if (this.m_threadDoneSignal != null)
            {
                this.m_threadDoneSignal.Set();   
            }
        }
        
        /// <summary>
        /// Shuts down this object and all owned child objects.
        /// </summary>
        public void Stop()
        {
            this.m_keepGoing = false;

            // Break the ready loop on the listener.
            if (this.m_connectionCompleteSignal != null)
                this.m_connectionCompleteSignal.Set();

            while(!this.m_threadDoneSignal.WaitOne(new TimeSpan(0, 0, 0, STOP_TIMEOUT), false))
            {
                PrintServerTrace.TraceInfo("DataConnectionManager: Waiting again for MainPollingLoop to stop");
            }

            PrintServerTrace.TraceInfo("DataConnectionManager: MainPollingLoop stopped");

            // it seems that the connection class may not be removed by the main thread
            // before it exits.  Hence, make sure that its being cleaned up here.
            
            this.m_threadDoneSignal.Close();
            this.m_threadDoneSignal = null;

            try
            {
                foreach (IDataConnectionInternal dataConnection in this.m_syncedConnectionList)
                {
                    dataConnection.Stop();
                }
            }
            catch (Exception)
            {
                // do nothing; the data connections probably  already got cleaned up by the main thread.
            }
        }
        #endregion
        
        #region Constructors
        /// <summary>
        /// Initialization constructor.
        /// </summary>
        /// <param name="del">The creation delegate.</param>
        /// <param name="portNumber">The port used for the listener.</param>
        /// <param name="printServer">The PrintServer.</param>
        /// <param name="ipAddress">The listening address.</param>
        internal CDataConnectionManager(
            ObjectCreationDelegate del,
            Int32 portNumber,
            IPrintServerInternal printServer,
            String ipAddress)
        {
            // Setup the print server.
            this.m_IPAddress = IPAddress.Parse(ipAddress);
            this.m_printServer = printServer;
            this.m_portNumber = portNumber;

            this.m_mainThreadObjectCreationDelegate = del;
            this.m_mainThreadObjectCreationDelegate();
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// The port number this object is binded to.
        /// </summary>
        public int PortNumber
        {
            get { return this.m_portNumber; }
        }
        
        /// <summary>
        /// The thread this object is instantiated into.
        /// </summary>
        public Thread Thread
        {
            get { return this.m_thread; }
            set { this.m_thread = value; }
        }
        #endregion
        
        #region IDataConnectionManagerPrivate methods
        /// <summary>
        /// Finds the inter-proccess Data Connection. Private.
        /// </summary>
        /// <param name="sessionId"> The session ID number.</param>
        /// <returns> The connection or null.</returns>
        IDataConnectionInternal IDataConnectionManagerPrivate.FindDataConnection(ushort sessionId)
        {
            foreach(IDataConnectionInternal dataConnection in this.m_syncedConnectionList)
            {
                if (dataConnection.SessionId == sessionId)
                    return dataConnection;
            }
            
            PrintServerTrace.TraceInfo("DataConnectionManager: unable to find Data Connection with Session with ID:{0}", sessionId);
            
            return null;
        }
        #endregion
                
        // Tcp CALLBACK FUNCTIONS

        #region public methods

        /// <summary>
        /// This method is  invoked when our connection occurs.
        /// </summary>
        /// <param name="ar">The Async result object.</param>
        public void DataPathConnectionCompleteCallback(
            IAsyncResult ar)
        {
            // This check will keep from trying this method again if we called
            // this.m_tcpListener.BeginAcceptTcpClient() before a Abort();
            if ((this.m_keepGoing) && (ar != null) && (ar.IsCompleted))
            {
                // Create the TcpClient
                this.m_acceptedClients.Enqueue(this.m_tcpListener.EndAcceptTcpClient(ar));
                // Start the Listen for the next connection.
                this.m_tcpListener.BeginAcceptTcpClient(
                    new AsyncCallback(this.DataPathConnectionCompleteCallback),
                    this.m_tcpListener);

                if (this.m_connectionCompleteSignal != null)
                    this.m_connectionCompleteSignal.Set();
            }
        }
        #endregion
        
        #region private methods
        /// <summary>
        /// Look for connection.
        /// </summary>
        private void LookForConnection()
        {
            if (this.m_keepGoing)
            {
                // Make sure no one else is calling m_tcpListener.EndAcceptTcpClient().
                if (this.m_canUseBeginAcceptSignal.WaitOne(0, false))
                {
                    this.m_canUseBeginAcceptSignal.Reset();
                    
                    // Wire up the connection end point.
                    this.m_tcpListener.BeginAcceptTcpClient(
                        new AsyncCallback(this.DataPathConnectionCompleteCallback),
                        this.m_tcpListener);
                }
                    
                if (this.m_connectionCompleteSignal.WaitOne(5000, false) && this.m_keepGoing)
                {
                    // For the debugger this broke into another thread.
                    while (this.m_acceptedClients.Count != 0)
                        this.SpinDataConnection();
                }
            }
        }
        
        /// <summary>
        /// This method is the second thread in this process.
        /// After the main thread is started. This method is called to
        /// get ready to handle the requests.
        /// </summary>
        private void MainPollingLoop()
        {
            // Create first socket.
            this.m_tcpListener = new TcpListener(this.m_endPoint);
            this.m_tcpListener.Start(this.m_printServer.MaxConnections);
            
            this.m_connectionCompleteSignal = new AutoResetEvent(false);
            this.m_canUseBeginAcceptSignal = new ManualResetEvent(true);
            
            while(this.m_keepGoing)
            {
                this.LookForConnection();
                
                while (this.m_syncedEventQueue.Count != 0)
                {
                    CDataConnectionManager.MainPollingEventEncapsulationType theEvent =
                        (CDataConnectionManager.MainPollingEventEncapsulationType)this.m_syncedEventQueue.Dequeue();
                    
                    switch (theEvent.EventSeen)
                    {
                        case MainPollingEventsSeenType.CONNECTION_SEEN:
                            this.DataPathConnectedIncidentHandler(
                                (IDataConnectionInternal)theEvent.ObjectMarriedToEvent);
                            break;
                        case MainPollingEventsSeenType.DISCONNECT_SEEN:
                            this.DataPathDisconnectedIncidentHandler(
                                (IDataConnectionInternal)theEvent.ObjectMarriedToEvent);
                            break;
                        default:
                            break;
                    }
                    
                    theEvent = null;
                }
            }

            this.m_connectionCompleteSignal.Close();
            this.m_connectionCompleteSignal = null;
            this.m_tcpListener.Stop();
            this.m_tcpListener = null;
        }
        
        /// <summary>
        /// This method creates the Data Connection.
        /// </summary>
        private void SpinDataConnection()
        {
            try
            {                
                this.m_sessionId++;

                IDataConnectionPrivate dataConnection = new CDataConnection((TcpClient)this.m_acceptedClients.Dequeue(), this.m_sessionId);
                IPrintServerSessionPrivate session = new CPrintServerSession(dataConnection, this.m_sessionId);

                dataConnection.Session = session;
                dataConnection.PrintServer = this.m_printServer;
                session.PrintServer = this.m_printServer;
       
                // Make the front door listen for the end events of this connection.
                dataConnection.Connected += new DataPathConnectedEventHandler(this.DataPathConnectedEventHandler);
                dataConnection.Disconnected += new DataPathDisconnectedEventHandler(this.DataPathDisconnectedEventHandler);
                dataConnection.Disconnected += new DataPathDisconnectedEventHandler(session.DataPathDisconnectedEventHandler);

                Thread newThread = new Thread(new ThreadStart(dataConnection.ThreadStartHandler));
                dataConnection.Start(newThread);
      
                newThread.Name ="DataConnection_" +
                    this.m_portNumber + "_" + this.m_sessionId.ToString();
              
                PrintServerTrace.TraceInfo("Thread Id = 0x{0}", newThread.ManagedThreadId.ToString("x"));
                
                newThread.IsBackground= true;
                dataConnection.ThreadName = newThread.Name;
              
                newThread.Start();
            }
            catch (OutOfMemoryException outOfMemEx)
            {
                PrintServerTrace.TraceInfo("CommandConnection: Out Of Memory Exception: TargetSite{0}", outOfMemEx.TargetSite);
                PrintServerTrace.TraceInfo("CommandConnection: Out Of Memory Exception: StackTrace{0}", outOfMemEx.StackTrace);
            }
            catch (NullReferenceException NullRefEx)
            {
                PrintServerTrace.TraceInfo("CommandConnection: Null Exception: TargetSite{0}", NullRefEx.TargetSite);
                PrintServerTrace.TraceInfo("CommandConnection: Null Exception: StackTrace{0}", NullRefEx.StackTrace);
            }
        }
        #endregion
        
        #region Events
        #region DataPathConnectedEvent
        /// <summary>
        /// Data Path connected event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        internal void DataPathConnectedEventHandler(object sender, DataPathConnectedEventArgs e)
        {
            this.m_syncedConnectionList.Add(e.TheDataConnection);
              
            // Queue up an event handler in the polling loop.
            MainPollingEventEncapsulationType connect = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.CONNECTION_SEEN, e.TheDataConnection);
            this.m_syncedEventQueue.Enqueue(connect);
            this.m_mainPollingSignal.Set();
        }
        
        /// <summary>
        /// Data connection connected event handler.
        /// </summary>
        /// <param name="dataConnection">Data Connection.</param>
        private void DataPathConnectedIncidentHandler(IDataConnectionInternal dataConnection)
        {
            // Get back rid of this event if it still exists.
            dataConnection.Connected -= new DataPathConnectedEventHandler(this.DataPathConnectedEventHandler);
          
            // Verbose help to user / debug.
            PrintServerTrace.TraceInfo("CDataConnectionManager: DataPathConnectedIncidentHandler - Thread name={0}, Connection {1}",
                dataConnection.ThreadName, dataConnection.EndPointName);
        }
        #endregion
        
        #region DataPathDisconnectedEventHandler
        /// <summary>
        /// Data Path disconnected event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        internal void DataPathDisconnectedEventHandler(object sender, DataPathDisconnectedEventArgs e)
        { 
            try
            {
                e.ThisDataConnection.Disconnected
                    -= new DataPathDisconnectedEventHandler(this.DataPathDisconnectedEventHandler);

                // So much for the dataconnetion
                if (this.m_syncedConnectionList != null)
                {
                    this.m_syncedConnectionList.Remove(e.ThisDataConnection);
                }
                // Queue up an event handler in the polling loop.
                MainPollingEventEncapsulationType disconnect =
                    new MainPollingEventEncapsulationType(MainPollingEventsSeenType.DISCONNECT_SEEN, e.ThisDataConnection);

                if (m_syncedEventQueue != null)
                {
                    this.m_syncedEventQueue.Enqueue(disconnect);
                }

                if (m_mainPollingSignal != null)
                {
                    this.m_mainPollingSignal.Set();
                }
            }
            catch (NullReferenceException)
            {
            	// This thread has already been cleaned up so everything is OK 
            }
        }
       
        /// <summary>
        /// Data connection disconnected event handler.
        /// </summary>
        /// <param name="dataConnection">Data Connection.</param>
        private void DataPathDisconnectedIncidentHandler(IDataConnectionInternal dataConnection)
        {
            // Keep the thread name for the trace after disposal.
            string threadName = dataConnection.ThreadName;

            dataConnection.ThreadObject.Join();

            dataConnection.Dispose();
                         
            System.GC.Collect();

            PrintServerTrace.TraceInfo("CDataConnectionManager: DataPathDisconnectedIncidentHandler {0} DISTROYED", threadName);
        }
        #endregion
        #endregion

        #region bit, byte type enums

        // EVENTS DATA TYPES
        /// <summary>
        /// Internal events derivitives and their associated values.
        /// </summary>
        public enum MainPollingEventsSeenType : int
        {
            /// <summary>
            /// The connection seen event.
            /// </summary>
            CONNECTION_SEEN = 0,
            
            /// <summary>
            /// The disconnected seen event.
            /// </summary>
            DISCONNECT_SEEN = 1
        }
        #endregion
      
        #region helper classes
        /// <summary>
        /// This helper class encapsulates events that may come from the synced buffer but also
        /// know what it brings with it.
        /// </summary>
        private class MainPollingEventEncapsulationType
        {
            /// <summary>
            /// The event that was seen.
            /// </summary>
            private MainPollingEventsSeenType m_eventSeen;
            
            /// <summary>
            /// The object married to the event (there will always be an object
            /// if we made it this far.)
            /// </summary>
            private object m_objectMarriedToEvent;
            
            /// <summary>
            /// Type dependant constructor.
            /// </summary>
            /// <param name="theEvent">The event seen.</param>
            /// <param name="theObject">The object married to the event.</param>
            public MainPollingEventEncapsulationType(MainPollingEventsSeenType theEvent, object theObject)
            {
                this.m_eventSeen = theEvent;
                this.m_objectMarriedToEvent = theObject;
            }
            
            /// <summary>
            /// Returns the event that was seen.
            /// </summary>
            public MainPollingEventsSeenType EventSeen
            {
                get { return this.m_eventSeen; }
            }
            
            /// <summary>
            /// Returns the object that is marriged to the event that was raised.
            /// </summary>
            public object ObjectMarriedToEvent
            {
                get { return this.m_objectMarriedToEvent; }
            }
        }
        #endregion
     
        #region delegates
        /// <summary>
        /// The delegate for creating objects within the main thread.
        /// </summary>
        public delegate void ObjectCreationDelegate();
        #endregion
        
        #region Dispose
        /// <summary>
        /// A deconstructor just incase one forgets to Dispose().
        /// </summary>
        ~CDataConnectionManager()
        {
            this.Dispose(false);
        }
        
        /// <summary>
        /// Destroys Managed and Unmanaged Object Resources.
        /// </summary>
        /// <param name="disposing">True when called from Dispose(), false from the finalizer.</param>
        public void Dispose(bool disposing)
        {
            if (!this.m_isDisposed)
            {
                if (disposing) {
                    this.DisposeManagedObjects();
                }
                this.DisposeUnmanagedObjects();
                this.m_isDisposed = true;
            }
        }
        
        /// <summary>
        /// Dispose handler.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsafe cleanup routines.
        /// </summary>
        private void DisposeUnmanagedObjects()
        {
            if (this.m_connectionCompleteSignal != null)
            {
                this.m_connectionCompleteSignal.Close();
                this.m_connectionCompleteSignal = null;
            }
            
            if (this.m_mainPollingSignal != null)
            {
                this.m_mainPollingSignal.Close();
                this.m_mainPollingSignal = null;
            }
            
            if (this.m_threadDoneSignal != null)
            {
                this.m_threadDoneSignal.Close();
                this.m_threadDoneSignal = null;
            }

            if (this.m_canUseBeginAcceptSignal != null)
            {
                this.m_canUseBeginAcceptSignal.Close();
                this.m_canUseBeginAcceptSignal = null;
            }
        }

        /// <summary>
        /// Safe cleanup routines.
        /// </summary>
        private void DisposeManagedObjects()
        {
            if (this.m_syncedEventQueue != null)
            {
                this.m_syncedEventQueue = null;
            }
            
            if (this.m_notSyncedEventQueue != null)
            {
                this.m_notSyncedEventQueue = null;
            }

            if (this.m_syncedConnectionList != null)
            {
                this.m_syncedConnectionList = null;
            }
            
            if (this.m_notSyncedConnectionList != null)
            {
                this.m_notSyncedConnectionList = null;
            }
        }
        #endregion
    }
}
