// *******************************************************************
//
//  CCommandConnectionManagerBase:
//
//              Base class for command connection manager - creates the thread, assigns the IPAddressAndPort,
//                  starts listening for connect requests, and spins a connection upon command connection
//                  requests
//

using System;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;  //for ASCIIEncoding

//for Win32Exception and other system calls
using System.Runtime.InteropServices;


namespace Garderio.Emulators.PrintServerEmulators
{
        /// <summary>
        /// Accepts command-path TCP connections on one endpoint and gives each accepted client its
        /// own CCommandConnection running on a background thread. The caller creates a Thread over
        /// ThreadStartHandler, passes it to Start and starts it. ThreadStartHandler then blocks in
        /// MainPollingLoop until Stop clears m_keepGoing. Connection threads report connect and
        /// disconnect through events whose handlers only record and enqueue; the polling thread
        /// drains that queue, so joining and disposing finished connections happens on the
        /// manager's own thread.
        /// </summary>
        internal class CCommandConnectionManagerBase : ICommandConnectionManagerInternal, IDisposable
        {
                /// <summary>
                /// Invoked once, synchronously, at the end of the constructor, before the manager's
                /// thread exists.
                /// </summary>
                public delegate void CommandPathObjectCreationDelegate();

                /// <summary>
                /// Seconds per wait round in Stop; Stop repeats rounds until the polling thread
                /// signals, so this is not an overall limit.
                /// </summary>
                private const int STOP_TIMEOUT = 5;

                private bool m_isDisposed = false;

                /// <summary>
                /// Auto-reset: set by the accept callback when a client arrives, or by Stop to cut
                /// short the 5000 ms wait in LookForConnection; each Set releases one wait.
                /// </summary>
                AutoResetEvent                  m_connectionCompleteSignal;
                /// <summary>
                /// Set by ThreadStartHandler after MainPollingLoop returns; Stop waits on it before
                /// stopping the remaining connections.
                /// </summary>
                AutoResetEvent                  m_threadDoneSignal;
                /// <summary>
                /// Set by both event handlers each time they enqueue an incident.
                /// </summary>
                AutoResetEvent                  m_mainPollingSignal;
                /// <summary>
                /// Manual-reset gate that keeps at most one BeginAcceptTcpClient outstanding:
                /// LookForConnection resets it when it starts an accept, and only the accept
                /// callback sets it again.
                /// </summary>
                ManualResetEvent                m_canUseBeginAcceptSignal;

                /// <summary>
                /// Each queue/list pair is a plain collection plus its Synchronized wrapper; every
                /// read and write goes through the wrapper, which locks around each single call.
                /// </summary>
                Queue                   m_notSyncedIncidentQueue;
                Queue                   m_syncedIncidentQueue;

                /// <summary>
                /// Connections that have raised Connected and not yet Disconnected; Stop walks this
                /// list to stop each one still live.
                /// </summary>
                ArrayList               m_notSyncedConnectionList;
                ArrayList               m_syncedConnectionList;

                Thread                          m_thread;
                /// <summary>
                /// Most recently accepted client, written by the accept callback and read by
                /// SpinCommandConnection. The next accept starts only after SpinCommandConnection
                /// has run, so one field is enough for the handoff.
                /// </summary>
                TcpClient                       m_tcpClient;
                TcpListener                     m_tcpListener;
                IPEndPoint                      m_endPoint;
                IPAddress                       m_IPAddress;
                int                                     m_portNumber;
                /// <summary>
                /// Incremented once per accepted client before it is spun, so the first connection
                /// is numbered 1 in its thread name.
                /// </summary>
                int                                     m_connectionsSeen = 0;
                IPrintServerInternal                    m_printServer;

                CommandPathObjectCreationDelegate               m_mainThreadObjectCreationDelegate;

                /// <summary>
                /// Set true when the thread starts and false by Stop; checked by MainPollingLoop,
                /// LookForConnection and the accept callback.
                /// </summary>
                bool                    m_keepGoing = false;

                IDataConnectionManagerInternal m_dataConnectionManager;

                //main polling enum & class
                private enum MainPollingIncidentSeenType
                {
                        CONNECT_SEEN, DISCONNECT_SEEN
                }

                /// <summary>
                /// Pairs an incident kind with the connection it concerns, so one queue carries
                /// both kinds in arrival order; read-only after construction.
                /// </summary>
                private class MainPollingIncidentEncapsulationType
                {
                        private MainPollingIncidentSeenType     m_incidentSeen;
                        private object                                          m_objectMarriedToIncident;

                        public MainPollingIncidentEncapsulationType(MainPollingIncidentSeenType theIncident, object theObject)
                        {
                                m_incidentSeen = theIncident;
                                m_objectMarriedToIncident = theObject;
                        }

                        public MainPollingIncidentSeenType IncidentSeen
                        {
                                get         {        return m_incidentSeen;         }
                        }

                        public object ObjectMarriedToIncident
                        {
                                get
                                {        return m_objectMarriedToIncident;        }
                        }
                } //class MainPollingIncidentEncapsulationTyp

                /// <summary>
                /// Parses ipAddress before storing the other arguments, so a malformed string
                /// throws FormatException here. Sockets, events and queues are not created here but
                /// in ThreadStartHandler, on the manager's thread.
                /// </summary>
                public CCommandConnectionManagerBase( CommandPathObjectCreationDelegate del, int portNumber, IPrintServerInternal printServer, string ipAddress)
                {
                        m_IPAddress = System.Net.IPAddress.Parse(ipAddress);
                        m_printServer = printServer;
                        m_portNumber = portNumber;

                        if (null != del)
                        {
                                m_mainThreadObjectCreationDelegate = del;
                        }

                        // Runs on the constructing thread, before any listener or polling thread
                        // exists.
                        m_mainThreadObjectCreationDelegate();
                }

                // == ICommandConnectionInternal stuff==================================================================
                public AutoResetEvent ConnectionCompleteSignal
                {
                        get {   return m_connectionCompleteSignal; }
                        set
                        {        m_connectionCompleteSignal = value;         }
                }

                public AutoResetEvent ThreadDoneSignal
                {
                        get { return m_threadDoneSignal; }
                        set
                        {        m_threadDoneSignal = value;         }
                }

                public TcpClient TcpClient
                {
                        get {   return m_tcpClient;   }
                        set
                        {        m_tcpClient = value;         }
                }
 public TcpListener TcpListener
                {
                        get { return m_tcpListener; }
                        set
                        {        m_tcpListener = value;         }
                }
                public IPEndPoint EndPoint
                {
                        get { return m_endPoint; }
                        set
                        {        m_endPoint = value;         }
                }

                /// <summary>
                /// Changing this after ThreadStartHandler has built m_endPoint does not move the
                /// listener.
                /// </summary>
                public IPAddress IPAddress
                {
                        get { return m_IPAddress; }
                        set
                        {        m_IPAddress = value;         }
                }

                /// <summary>
                /// Also used in every connection thread name built in SpinCommandConnection.
                /// </summary>
                public int PortNumber
                {
                        get { return m_portNumber; }
                        set
                        {        m_portNumber = value;         }
                }

                public int ConnectionsSeen
                {
                        get { return m_connectionsSeen; }
                        set
                        {        m_connectionsSeen = value;         }
                }

                /// <summary>
                /// Explicit interface implementation, so this property is reachable only through an
                /// ICommandConnectionManagerPrivate reference.
                /// </summary>
                IPrintServerInternal ICommandConnectionManagerPrivate.PrintServerInternal
                {        
                        get {   return m_printServer;   }
                        set
                        {        m_printServer = value;         }
                }

                public bool KeepGoing
                {
                        get { return m_keepGoing; }
                        set
                        {        m_keepGoing = value;         }
                }

                /// <summary>
                /// Only stored and returned here; nothing else in this class reads it.
                /// </summary>
                public IDataConnectionManagerInternal DataConnectionManager
                {        
                        get    {        return m_dataConnectionManager;        }
                        set
                        {        m_dataConnectionManager = value;         }
                }

                //actually sets the thread on the object
                public Thread Thread
                {
                        get { return m_thread; }
                        set
                        {        m_thread = value;         }
                }

                /// <summary>
                /// Body of the manager's thread. It builds the endpoint, done signal and
                /// synchronized collections, then blocks in MainPollingLoop for the thread's whole
                /// working life. Only when that loop returns is m_threadDoneSignal set, and that is
                /// what releases Stop.
                /// </summary>
                public virtual void ThreadStartHandler()
                {
                        m_endPoint = new IPEndPoint(m_IPAddress, m_portNumber);        //otherwise, uses default 0.0.0.0 IPAddress

                        m_threadDoneSignal = new AutoResetEvent(false);
                        m_tcpListener = new TcpListener(this.EndPoint);

                        // Must be true before MainPollingLoop, or its while loop would exit at
                        // once.
                        m_keepGoing = true;

                        m_mainPollingSignal = new AutoResetEvent(false);
                        m_notSyncedIncidentQueue = new Queue();
                        m_syncedIncidentQueue = Queue.Synchronized(m_notSyncedIncidentQueue);
                        m_syncedIncidentQueue.Clear();

                        m_notSyncedConnectionList = new ArrayList();
                        m_syncedConnectionList = ArrayList.Synchronized(m_notSyncedConnectionList);

                        MainPollingLoop();

                        // Dispose may already have closed and cleared the signal.
                        if (null != m_threadDoneSignal)
                        {
                                m_threadDoneSignal.Set();
                        }

                }

                /// <summary>
                /// Only records the thread object; it does not start it.
                /// </summary>
                public virtual void Start(Thread thread)
                {
                        m_thread = thread;                        //this thread object was created by the caller
                }

                /// <summary>
                /// Clears m_keepGoing, wakes the polling thread, then blocks until that thread has
                /// left MainPollingLoop, by which time the listener is stopped, before stopping the
                /// remaining connections. If ThreadStartHandler never ran, m_threadDoneSignal is
                /// null and only the flag is cleared.
                /// </summary>
                public virtual void Stop()
                {
                        m_keepGoing = false;
                        if (null!= m_connectionCompleteSignal)
                        {
                                m_connectionCompleteSignal.Set();        //wake up MainPollingLoop from connectionCompleteSignal.WaitOne so it can close m_tcpListener
                        }

                        if (null != m_threadDoneSignal)
                        {
                                // Repeats STOP_TIMEOUT rounds with no overall limit, so Stop
                                // returns only after the polling thread has signalled.
                                while (false == m_threadDoneSignal.WaitOne(new TimeSpan(0,0,0,STOP_TIMEOUT), false)) {}        //returns false if timeout

                                if (null != m_threadDoneSignal)
                                {
                                        m_threadDoneSignal.Close();
                                        m_threadDoneSignal = null;
                                }

                                // Any exception, whether from a connection's Stop or from the list
                                // changing while it is enumerated, ends the loop and is swallowed.
                                // Connections after that point in the list are not stopped.
                                try
                                {
                                        foreach (ICommandConnectionInternal commandConnection in m_syncedConnectionList)
                                        {

                                                commandConnection.Stop();        //stop the thread
                                        }

                                }
                                catch (Exception)
                                {       //exception occurs if some of the command connections are already closed, in which case, we can't close them
                                }
                        }
                }

                /// <summary>
                /// Completion callback for BeginAcceptTcpClient, run on a thread-pool thread. Once
                /// Stop has cleared m_keepGoing it returns without calling EndAcceptTcpClient,
                /// which covers the completion raised when the listener is stopped. Otherwise it
                /// stores the client, reopens the accept gate and wakes LookForConnection. The gate
                /// is set first, but no new accept starts until LookForConnection runs again.
                /// </summary>
                public void CommandPathConnectionCompleteCallback(IAsyncResult ar)
                {
                        //need a member variable for the m_endpoint because this callback doesn't have a parameter for the data from the calling thread
                        if (m_keepGoing && ar != null && ar.IsCompleted)
                        {
                                m_tcpClient = this.TcpListener.EndAcceptTcpClient(ar);

                                PrintServerTrace.TraceInfo("CCommandConnectionManagerBase.CommandPathConnectionCompleteCallback: connection seen!");

                                if (null != this.m_canUseBeginAcceptSignal)
                                {
                                        m_canUseBeginAcceptSignal.Set();
                                }

                                if (null != m_connectionCompleteSignal)
                                {
                                        PrintServerTrace.TraceInfo("CCommandConnectionManagerBase.CommandPathConnectionCompleteCallback: Setting connectionCompleteEvent");
                                        m_connectionCompleteSignal.Set();        //m_connectionCompleteSignal is waited on in LookForConnection
                                }

                        }
                }

                /// <summary>
                /// One polling step: it starts an accept if none is outstanding, then waits up to
                /// 5000 ms for a client. A timeout returns quietly so MainPollingLoop can drain
                /// incidents and recheck m_keepGoing. A wake from Stop finds m_keepGoing false and
                /// spins nothing.
                /// </summary>
                public void LookForConnection()
                {        
                        if (this.m_keepGoing)
                        {
                                // WaitOne(0) only tests the gate; it does not block.
                                if (this.m_canUseBeginAcceptSignal.WaitOne(0, false))
                                {
                                        this.m_canUseBeginAcceptSignal.Reset();
                                        m_tcpListener.BeginAcceptTcpClient(new AsyncCallback(this.CommandPathConnectionCompleteCallback), this.m_tcpListener);        //BeginAccept
                                }

                                if (this.m_connectionCompleteSignal.WaitOne(5000, false) && this.m_keepGoing)
                                {
                                        // Counted before spinning so SpinCommandConnection uses
                                        // the new value in the thread name.
                                        m_connectionsSeen++;
                                        PrintServerTrace.TraceInfo("CCommandConnectionManagerBase.LookForConnection: spinning new Command Connection: {0}", m_connectionsSeen);

                                        SpinCommandConnection();
                                }
                        }
                }

                //the main polling loop is started in the threads ThreadStartHandler
                private void MainPollingLoop()
                {
                        // Built from m_endPoint, so ThreadStartHandler must have created the
                        // endpoint first.
                        m_tcpListener = new TcpListener(m_endPoint);
                        // Backlog is twice the print server's MaxConnections; for example, 4
                        // allowed connections give room for 8 pending connects.
                        m_tcpListener.Start(m_printServer.MaxConnections*2);

                        m_canUseBeginAcceptSignal = new ManualResetEvent(false);
                        // Starts open so the first LookForConnection issues an accept.
                        m_canUseBeginAcceptSignal.Set();

                        m_connectionCompleteSignal = new AutoResetEvent(false);

                        // Incidents are handled only after LookForConnection returns, that is,
                        // after a new connection, a Stop wake-up or the 5-second timeout.
                        while (m_keepGoing)
                        {
                                LookForConnection();

                                // Count and Dequeue are separate locked calls; this works because
                                // this loop is the only code that dequeues. Incidents enqueued
                                // during the drain are handled in the same drain.
                                while (0 != m_syncedIncidentQueue.Count)
                                {
                                        MainPollingIncidentEncapsulationType nextIncident = (m_syncedIncidentQueue.Dequeue() as MainPollingIncidentEncapsulationType);

                                        switch (nextIncident.IncidentSeen)
                                        {
                                              case MainPollingIncidentSeenType.CONNECT_SEEN:
                                                   CommandPathConnectedIncidentHandler(nextIncident.ObjectMarriedToIncident as ICommandConnectionInternal);
                                                   break;

                                              case MainPollingIncidentSeenType.DISCONNECT_SEEN:
                                                   CommandPathDisconnectedIncidentHandler(nextIncident.ObjectMarriedToIncident as ICommandConnectionInternal);
                                                   break;

                                              default:
                                                   break;
                                         }
                                        nextIncident = null;
                                }
                        }

                        // Nulled so the accept callback's and Stop's null checks skip it once the
                        // loop has ended.
                        if (null != m_connectionCompleteSignal)
                        {
                                m_connectionCompleteSignal.Close();
                                m_connectionCompleteSignal = null;
                        }

                        // Stopping the listener completes any outstanding accept; the callback
                        // then sees m_keepGoing false and ignores it.
                        if (null != m_tcpListener)
                        {
                                m_tcpListener.Stop();
                                m_tcpListener = null;
                        }
                }

                // ========================================================
                private void SpinCommandConnection()
                {

                        // spin the Command connection thread
                        ICommandConnectionPrivate newCommandConnection = new CCommandConnection(m_tcpClient);               //TcpClient object for the CCommandConnection constructor

                        // Handlers are attached before the thread starts, so the new thread cannot
                        // raise Connected or Disconnected unseen. SessionBound goes straight to
                        // the print server, not through the incident queue.
                        newCommandConnection.Connected +=
                        new CommandPathConnectedEventHandler(this.CommandPathConnectedEventHandler);
                        newCommandConnection.Disconnected +=
                        new CommandPathDisconnectedEventHandler(this.CommandPathDisconnectedEventHandler);
                        newCommandConnection.CommandPathSessionBound +=
                        new CCommandConnection.CommandPathSessionBoundEventHandler(this.m_printServer.CommandPathSessionBoundEventHandler);

                        newCommandConnection.PrintServer = m_printServer;


                        // The connection's own ThreadStartHandler is the thread body.
                        Thread threader = new Thread( new ThreadStart(newCommandConnection.ThreadStartHandler));

                        newCommandConnection.Start(threader);        //syncs the newCommandConnection object's thread object

                        // For example, port 9100 and the third accepted client give
                        // "CommandConnection_9100_3".
                        threader.Name = "CommandConnection_" + m_portNumber + "_" + m_connectionsSeen.ToString();
                        PrintServerTrace.TraceInfo("Thread Id = 0x{0}", threader.ManagedThreadId.ToString("x"));

                        // A background thread does not keep the process alive once the foreground
                        // threads end.
                        threader.IsBackground = true;

                        newCommandConnection.ThreadName = threader.Name;        //for debugging output in MainPollingLoop incident handler


                        // An OutOfMemoryException from Thread.Start is only logged; the connection
                        // object stays subscribed to this manager, but its thread never runs.
                        try
                        {
                                threader.Start();
                        }
                        catch (System.OutOfMemoryException oomException)
                        {
                                PrintServerTrace.TraceInfo("SpinCommandConnection: OutOfMemory Exception: " + oomException.Message);
                        }

                }


                //===============================================

                internal void CommandPathConnectedEventHandler( object sender, CommandPathConnectedEventArgs e)
                {
                        // Called through the connection's Connected event; it only records and
                        // queues, leaving the rest to MainPollingLoop. Adding before enqueuing
                        // makes the connection reachable by Stop before the polling thread has
                        // seen the incident.
                        m_syncedConnectionList.Add(e.TheCommandConnection);

                        m_syncedIncidentQueue.Enqueue(new MainPollingIncidentEncapsulationType(MainPollingIncidentSeenType.CONNECT_SEEN, e.TheCommandConnection));
                        m_mainPollingSignal.Set();
                }

                /// <summary>
                /// Runs on the polling thread. A new delegate with the same target and method
                /// compares equal, so this detaches the subscription made in SpinCommandConnection;
                /// any later Connected from that connection no longer reaches this manager.
                /// </summary>
                private void CommandPathConnectedIncidentHandler(ICommandConnectionInternal commandConnection)
                {
                        commandConnection.Connected -= new CommandPathConnectedEventHandler(this.CommandPathConnectedEventHandler);

                        PrintServerTrace.TraceInfo("CCommandConnectionManagerBase: CommandPathConnectedIncidentHandler - Thread name={0}, Connection {1}", commandConnection.ThreadName, commandConnection.EndPointName);
                }

                /// <summary>
                /// Removes the connection from the live list before queuing, so a later Stop does
                /// not try to stop it; the join and disposal are left to the polling thread.
                /// </summary>
                public void CommandPathDisconnectedEventHandler( object sender, CommandPathDisconnectedEventArgs e)
                {
                        try                        //these objects might already be null - if the printer destroyed the socket, the close would already be called, and the object would be null
                        {
                                if (null != m_syncedConnectionList)
                                {
                                        m_syncedConnectionList.Remove(e.TheCommandConnection);
                                }

                                if (null != m_syncedIncidentQueue)
                                {
                                        m_syncedIncidentQueue.Enqueue(new MainPollingIncidentEncapsulationType(MainPollingIncidentSeenType.DISCONNECT_SEEN, e.TheCommandConnection));
                                }

                                if (null != m_mainPollingSignal)
                                {
                                        m_mainPollingSignal.Set();
                                }
                        }
                        catch (NullReferenceException)
                        {}
                }

                /// <summary>
                /// Runs on the polling thread. It detaches the handler, blocks in Join until the
                /// connection's thread has ended, then disposes the connection. While it waits, the
                /// whole loop, including accepting new clients, is held up.
                /// </summary>
                private void CommandPathDisconnectedIncidentHandler(ICommandConnectionInternal commandConnection)
                {
                        PrintServerTrace.TraceInfo("CCommandConnectionManagerBase: CommandPathDisconnectedIncidentHandler - Thread name={0}, Connection {1}", commandConnection.ThreadName, commandConnection.EndPointName);

                        // Copied before Dispose so the final trace can still name the thread.
                        string temp = commandConnection.ThreadName;

                        commandConnection.Disconnected -= new CommandPathDisconnectedEventHandler(this.CommandPathDisconnectedEventHandler);

                        commandConnection.ThreadObject.Join();

                        commandConnection.Dispose();

                        // Forces a full garbage collection after every disconnect.
                        GC.Collect();

                        PrintServerTrace.TraceInfo("CCommandConnectionManagerBase: CommandPathDisconnectedIncidentHandler {0} DISTROYED", temp);

        }


        #region Disposable

        /// <summary>
        /// Implement finalizer in case client doesn't call Dispose().
        /// </summary>

        ~CCommandConnectionManagerBase()
        {
          // With false, DisposeManagedObjects is skipped, but DisposeUnmanagedObjects still closes
          // the wait handles and the last client.
          Dispose(false);
        }

        /// <summary>
        /// Virtual function to cleanup which is called either by the destructor and the Dispose() method.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            // The flag turns repeated calls into no-ops; it is set only after both cleanup steps
            // have run.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                   // Clean up managed objects by calling their Dispose() methods.
                   this.DisposeManagedObjects();
                }
                // Free unmanaged objects here.
                this.DisposeUnmanagedObjects();
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Implementation of IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);

            // Take this object off the finalization queue and
            // prevent finalization code for this object from
            // executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the four wait handles and the last accepted client and nulls each, so the null
        /// checks in Stop, the accept callback and the disconnect handler skip them afterwards. It
        /// neither clears m_keepGoing nor stops the listener.
        /// </summary>
        public virtual void DisposeUnmanagedObjects()
        {
            if (null != m_connectionCompleteSignal)
            {
                m_connectionCompleteSignal.Close();
                m_connectionCompleteSignal = null;
            }

            if (null != m_mainPollingSignal)
            {
                m_mainPollingSignal.Close();
                m_mainPollingSignal = null;
            }

            if (null != m_threadDoneSignal)
            {
                m_threadDoneSignal.Close();
                m_threadDoneSignal = null;
            }

            if (null != m_canUseBeginAcceptSignal)
            {
                m_canUseBeginAcceptSignal.Close();
                m_canUseBeginAcceptSignal = null;
            }

            if (null != m_tcpClient)
            {
                m_tcpClient.Close();
                m_tcpClient = null;
            }

        }

        /// <summary>
        /// Only drops references; nothing is closed or stopped here. With the synchronized wrappers
        /// cleared, the disconnect handler's null checks skip the list and the queue.
        /// </summary>
        public virtual void DisposeManagedObjects()
        {
            if (null != m_syncedIncidentQueue)
            {
                m_syncedIncidentQueue = null;
            }

            if (null != m_notSyncedIncidentQueue)
            {
                m_notSyncedIncidentQueue = null;
            }

            if (null != m_syncedConnectionList)
            {
                m_syncedConnectionList = null;
            }

            if (null != m_notSyncedConnectionList)
            {
                m_notSyncedConnectionList = null;
            }


            if (null != m_tcpListener)
            {
                m_tcpListener = null;
            }

            if (null != m_endPoint)
            {
                m_endPoint = null;
            }

            if (null != m_IPAddress)
            {
                m_IPAddress = null;
            }
        }
        #endregion
        }
}
