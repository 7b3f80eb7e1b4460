using System;
using Garderio.Emulators.PrinterInstanceConfiguration;
using System.Threading;


namespace Garderio.Emulators.PrintServerEmulators
{
	public class CPrintServerBase : IPrintServerInternal, IPrintServerPublic, Garderio.Emulators.CommunicationsPipe.IServerPipe_ServerSide, Garderio.Emulators.CommunicationsPipe.IServerPipeDataServerSide, Garderio.Emulators.CommunicationsPipe.IServerPipeCommandServerSide, IPrintServerPrivate, IDisposable
	{
		private string m_ipAddress = null;
		private bool m_isDisposed = false;
		private PrinterInstanceConfig m_printerInstanceInfo;
		private IRawConnectionManagerPrivate m_rawConnectionManager = null;
		private	IDataConnectionManagerPrivate m_dataConnectionManager = null;
		private ICommandConnectionManagerPrivate m_commandConnectionManager;
		private ISessionQueuePrivate m_sessionQueue = null;		// Keep filled sorted
		private IPrintServerSessionPrivate m_activeSession = null;	// NULL means the job is not printing
		private bool m_cancelJobSeen = false;
		private int m_maxConnections = 10;
		private bool m_keepGoing;
		private System.Collections.Queue m_notSyncedEventQueue;
		private System.Collections.Queue m_syncedEventQueue;
		private Garderio.Emulators.CommunicationsPipe.ICommunicationPipePublic m_communicationPipe;
		private string m_threadName;
		private Thread m_thread;
		private bool m_supportRaw = false;
		private int m_jobDataTimeout;	// Units are 1/1000 sec

		// Internal threads
		private AutoResetEvent m_threadDoneSignal;
		private AutoResetEvent m_mainPollingSignal;
		private bool m_threadsStarted = false;
		private System.Threading.Thread m_commandConnectorThread = null;	// Thread is only for convenience
		private System.Threading.Thread m_dataConnectorThread;
		private System.Threading.Thread m_rawConnectorThread;
		private System.Threading.Thread m_sessionQueueThread;

		// For the pipe interfaces to monitor incoming portions of a job.
		private Garderio.Emulators.CommunicationsPipe.CommandBufferFromPrintServerEventHandler m_commandBufferFromPrintServer = null;
		private Garderio.Emulators.CommunicationsPipe.DataBufferFromPrintServerEventHandler m_dataBufferFromPrintServer = null;
		private DataPacketFromPortMonitorEventHandler m_dataPacketFromPortMonitor = null;
		public event PrintServerJobCompleteEventHandler PrintServerJobComplete = null;

		// For internal communications purposes.
		// Sort of haphazzrdly combined this with events in the CPrintEmulator class...
		private class EventEncapsulationType
		{
			private EventsSeenType		m_eventSeen;
			private object				m_objectMarriedToEvent;

			public EventEncapsulationType(EventsSeenType theEvent, object theObject)
			{
				this.m_eventSeen			= theEvent;
				this.m_objectMarriedToEvent	= theObject;
			}
			public EventsSeenType EventSeen
			{
				get { return(this.m_eventSeen); }
			}
			public object ObjectMarriedToEvent
			{
				get { return(this.m_objectMarriedToEvent); }
			}
		}
		private enum EventsSeenType {SessionBound};
		// End of event stuff

		public CPrintServerBase(PrinterInstanceConfig printerInstanceInfo)
		{
			this.m_printerInstanceInfo		= printerInstanceInfo;
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.Constructor: Print Server Emulator base constructed " + this.m_threadName);
		}

		public CPrintServerBase(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, string ipAddress)
		{
			this.m_printerInstanceInfo		= printerInstanceInfo;
			this.m_ipAddress				= ipAddress;
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.Constructor: Print Server Emulator base constructed " + this.m_threadName);
		}



		// For forwarding job complete events thru to the network printer
		public void FirePrintServerJobComplete(PrintServerJobCompleteEventArgs evJobReceived)
		{
			if(this.PrintServerJobComplete != null)
			{
				this.PrintServerJobComplete(this, evJobReceived);
			}
		}

		// For forwarding port monitor events to this level
		// The m_dataPacketFromPortMonitor variable is set by the IPrintServerPrivate interface that IDataConnector creationhandler uses
		event DataPacketFromPortMonitorEventHandler IPrintServerPrivate.DataPacketFromPortMonitor
		{
			add
			{
				this.m_dataPacketFromPortMonitor += value;
			}
			remove
			{
				this.m_dataPacketFromPortMonitor -= value;
			}
		}

		// In base class: Automatically fired by lower levels - not needed here by emulators
		void IPrintServerPrivate.FireDataPacketFromPortMonitor(DataPacketFromPortMonitorEventArgs evDataPacketFromPortMonitor)		// In base class
		{
			if(this.m_dataPacketFromPortMonitor != null)
			{
				this.m_dataPacketFromPortMonitor(this, evDataPacketFromPortMonitor);
			}
		}

		// For forwarding command buffer from this level to user level - occurs regardless of language
		// The m_commandBufferFromPrintServer variable is set by the ICommandPath creationhandler
		event Garderio.Emulators.CommunicationsPipe.CommandBufferFromPrintServerEventHandler Garderio.Emulators.CommunicationsPipe.IServerPipeCommandServerSide.CommandBufferFromPrintServer
		{
			add
			{
				this.m_commandBufferFromPrintServer += value;
			}
			remove
			{
				this.m_commandBufferFromPrintServer -= value;
			}
		}
		private void FireCommandBufferFromPrintServer(Garderio.Emulators.CommunicationsPipe.CommandBufferFromPrintServerEventArgs commandBufferFromPrintServerArgs)
		{
			if(this.m_commandBufferFromPrintServer != null)
			{
				this.m_commandBufferFromPrintServer(this, commandBufferFromPrintServerArgs);
			}
		}




		// Command path session bound event is raised by the connection object being bound to a FIFO
		// It is raised in an asynchronous thread (context) so the event is pushed in a q, that will be emptied/handled in the foreground
		// When the event is handled, the session connector is notified of the next incoming connnetion (ie starts listening for next command path connections)

		// Called when command stream bound with a session, this queues up the event for the Main Polling Loop within the Print Server
		void IPrintServerPrivate.CommandPathSessionBoundEventHandler(object sender, CCommandConnection.SessionBoundEventArgs evCommandPathSessionBound)
		{
			EventEncapsulationType eventEncapsulation = new EventEncapsulationType(EventsSeenType.SessionBound, evCommandPathSessionBound.CommandConnection);
			this.m_syncedEventQueue.Enqueue(eventEncapsulation);
			this.m_mainPollingSignal.Set();	// Gets the thread polling and he will serve the q.
		}

		// The event is handled in the main thread, the FIFO session has been created so bind it to the session
		internal void CommandPathSessionBoundIncidentHandler(CCommandConnection commandConnection)
		{
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.CommandPathSessionBoundIncidentHandler: Command Path Session Bind Occuring " + this.m_threadName);
			ICommandConnectionPrivate commandPrivate = commandConnection;
			this.m_sessionQueue.AddSession((IPrintServerSessionInternal)commandPrivate.Session);
		}

		// Create special items
		public virtual void RawPathObjectCreationHandler()
		{
		}

		// Create special items
		public virtual void DataPathObjectCreationHandler()
		{
		}

		// Create special items
		public virtual void CommandPathObjectCreationHandler()
		{
		}

		// Function to get command bytes coming from the Port Monitor to be routed to the printer
		public void CommandBufferToPrintServerEventHandler(object sender, Garderio.Emulators.CommunicationsPipe.CommandBufferToPrintServerEventArgs commandBufferToPrintServerArgs)
		{
		}

		// Thread for this object
		public virtual void Start(System.Threading.Thread thread)
		{
			this.m_thread = thread;
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.Start: Starting Print Server Emulation Threads " + this.m_threadName);
			this.CreateSubObjects();
			if(!this.m_threadsStarted)
			{
				this.CreateThreads();
				this.StartThreads();
				this.m_threadsStarted = true;
			}
		}

		public virtual void CreateSubObjects()
		{
			IPrintServerPrivate printServerPrivate = this;
			if(printServerPrivate.SupportRaw && printServerPrivate.RawConnectionManager == null)
			{
				printServerPrivate.RawConnectionManager =  new CRawConnectionManager(new CRawConnectionManager.ObjectCreationDelegate(this.RawPathObjectCreationHandler), this.m_printerInstanceInfo.PortNumber, this, this.m_ipAddress);	// Allows for special printers with online services to use their own DataPath
			}

			if(printServerPrivate.DataConnectionManager == null)
			{
				printServerPrivate.DataConnectionManager =  new CDataConnectionManager(new CDataConnectionManager.ObjectCreationDelegate(this.DataPathObjectCreationHandler), this.m_printerInstanceInfo.PortNumber, this, this.m_ipAddress);	// Allows for special printers with online services to use their own DataPath
			}

			if(printServerPrivate.CommandConnectionManager == null)
			{
				printServerPrivate.CommandConnectionManager = new CCommandConnectionManagerBase(new CCommandConnectionManagerBase.CommandPathObjectCreationDelegate(this.CommandPathObjectCreationHandler), this.PrinterInstanceInfo.PortNumber + 2, this, this.m_ipAddress);	// +2 allows for special printers with online services to use their own DataPath
			}

			if(printServerPrivate.SessionQueue == null)
			{
				printServerPrivate.SessionQueue = new CSessionQueue(this);
			}
		}


		// Main thread control
		public virtual void ThreadStartHandler()
		{
			this.m_notSyncedEventQueue		= new System.Collections.Queue();
			this.m_syncedEventQueue			= System.Collections.Queue.Synchronized(this.m_notSyncedEventQueue);
			this.m_syncedEventQueue.Clear();
			this.m_mainPollingSignal		= new AutoResetEvent(false);
			this.m_threadDoneSignal			= new AutoResetEvent(false);

			this.m_keepGoing				= true;

			this.MainPollingLoop();

			if(this.m_threadDoneSignal != null)
				this.m_threadDoneSignal.Set();

		}

		// Sets up separate threads with their own connections so command and data and command queues can be processed separately
		private void CreateThreads()
		{
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.CreateThreads: Connection Managers being created " + this.m_threadName);
			if(this.m_rawConnectionManager != null)
			{
				this.m_rawConnectorThread		= new System.Threading.Thread(new ThreadStart(this.m_rawConnectionManager.ThreadStartHandler));
				this.m_rawConnectorThread.Name			= "RawConnectionManager_" + this.m_rawConnectionManager.PortNumber;
				this.m_rawConnectorThread.IsBackground	= true;
			}

			if(this.m_dataConnectionManager != null)
			{
				this.m_dataConnectorThread		= new System.Threading.Thread(new ThreadStart(this.m_dataConnectionManager.ThreadStartHandler));
				this.m_dataConnectorThread.Name			= "DataConnectionManager_" + this.m_dataConnectionManager.PortNumber;
				this.m_dataConnectorThread.IsBackground	= true;
			}
			
			if(this.m_commandConnectionManager != null)
			{
				this.m_commandConnectorThread	= new System.Threading.Thread(new ThreadStart(this.m_commandConnectionManager.ThreadStartHandler));
				this.m_commandConnectorThread.Name		= "CommandConnectionManager_" + this.m_dataConnectionManager.PortNumber;
				this.m_commandConnectorThread.IsBackground	= true;
			}

			if(this.m_sessionQueue != null)
			{
				this.m_sessionQueueThread		= new System.Threading.Thread(new ThreadStart(this.m_sessionQueue.ThreadStartHandler));
				this.m_sessionQueueThread.Name			= "ClientQueueThread_" + this.m_dataConnectionManager.PortNumber;
				this.m_sessionQueueThread.IsBackground	= true;
			}
		}
		private void StartThreads()
		{
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.StartThreads: Starting Data, Command and Connection Queues " + this.m_threadName);
			if(this.m_dataConnectionManager != null)
			{
				this.m_dataConnectionManager.Start(this.m_dataConnectorThread);
				this.m_dataConnectorThread.Start();
			}

			if(this.m_commandConnectionManager != null)
			{
				this.m_commandConnectionManager.Start(this.m_commandConnectorThread);
				this.m_commandConnectorThread.Start();
			}

			if(this.m_sessionQueue != null)
			{
				this.m_sessionQueue.Start(this.m_sessionQueueThread);
				this.m_sessionQueueThread.Start();
			}

			if(this.m_rawConnectionManager != null)
			{
				this.m_rawConnectionManager.Start(this.m_rawConnectorThread);
				this.m_rawConnectorThread.Start();
			}
		}
		public void Stop()
		{
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.Stop: Stoping Print Server Emulation " + this.m_threadName);
			if(this.m_threadsStarted)
			{
				this.StopThreads();
				this.EliminateThreads();
				this.m_threadsStarted = false;
			}

			//This flag is checked by the main polling loop, if it is set to false the loop exits
			this.m_keepGoing		= false;
			// This gets the queue to process
			this.m_mainPollingSignal.Set();
			// This waits for the processing thread to complete. We have pumped it out and tell it not to get it again. When I finallt call set on my MianPollingLoop is complete.
			// F I die while processing this could block the program exit.
			while(!this.m_threadDoneSignal.WaitOne(new TimeSpan(0,0,0,5), false));

			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.WaitForThreadToStop " + this.m_threadName);
			this.m_threadDoneSignal.Close();
			this.m_threadDoneSignal = null;
			this.m_mainPollingSignal.Close();
			this.m_mainPollingSignal = null;
			this.m_notSyncedEventQueue	= null;
			this.m_syncedEventQueue		= null;
		}
		private void StopThreads()
		{
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.StopThreads: Stoping Threads " + this.m_threadName);
			if(this.m_rawConnectionManager != null)
			{
				this.m_rawConnectionManager.Stop();
			}
			this.m_dataConnectionManager.Stop();
			this.m_commandConnectionManager.Stop();
			this.m_sessionQueue.Stop();
		}

		// This gets rid of all the threads for the multithreaded processes in the conector
		private void EliminateThreads()
		{
			PrintServerTrace.TraceInfo("PrintServerEmulatorBase.EliminateThreads: Destroying Data, Command and Connection Queues " + this.m_threadName);
			if(this.m_rawConnectionManager != null)
			{
				this.m_rawConnectorThread.Abort();
				this.m_rawConnectorThread = null;
				this.m_rawConnectionManager.Dispose();
				this.m_rawConnectionManager = null;
			}
			
			this.m_dataConnectorThread.Abort();
			this.m_dataConnectorThread = null;
			this.m_dataConnectionManager.Dispose();
			this.m_dataConnectionManager = null;

			this.m_commandConnectorThread.Abort();
			this.m_commandConnectorThread = null;
			this.m_commandConnectionManager.Dispose();
			this.m_commandConnectionManager = null;

			this.m_sessionQueueThread.Abort();
			this.m_sessionQueueThread = null;
			this.m_sessionQueue.Dispose();	// Store and forward/resume q maintenence
			this.m_sessionQueue = null;
		}

		// Loops forever while keepGoing is true- wakes up when data/command/session (clientQ) queus have data to process
		private void MainPollingLoop()
		{
			while(this.m_keepGoing == true)
			{
				this.m_mainPollingSignal.WaitOne();
				while(this.m_syncedEventQueue.Count != 0)
				{
					EventEncapsulationType eventEncapsulation = (EventEncapsulationType) this.m_syncedEventQueue.Dequeue();
					switch(eventEncapsulation.EventSeen)
					{
						case EventsSeenType.SessionBound:
							this.CommandPathSessionBoundIncidentHandler((CCommandConnection) eventEncapsulation.ObjectMarriedToEvent);
							break;
					}
					System.Threading.Thread.Sleep(0);
				}
			}			
		}



		public PrinterInstanceConfig PrinterInstanceInfo
		{
			get
			{
				return(this.m_printerInstanceInfo);
			}
		}

		// Port monitor was issued a cancel
		public bool CancelJobWasSeen
		{
			get { return(this.m_cancelJobSeen); }
			set { this.m_cancelJobSeen = value; }
		}

		IPrintServerSessionInternal IPrintServerPrivate.ActiveSession
		{
			get { return((IPrintServerSessionInternal)this.m_activeSession); }
			set { this.m_activeSession = value; }
		}

		IRawConnectionManagerInternal IPrintServerPrivate.RawConnectionManager
		{
			get { return((IRawConnectionManagerInternal)this.m_rawConnectionManager); }
			set { this.m_rawConnectionManager = value; }
		}

		IDataConnectionManagerInternal IPrintServerPrivate.DataConnectionManager
		{
			get { return((IDataConnectionManagerInternal)this.m_dataConnectionManager); }
			set { this.m_dataConnectionManager = value; }
		}

		ICommandConnectionManagerInternal IPrintServerPrivate.CommandConnectionManager
		{
			get { return((ICommandConnectionManagerInternal)this.m_commandConnectionManager); }
			set { this.m_commandConnectionManager = value; }
		}


		ISessionQueueInternal IPrintServerPrivate.SessionQueue
		{
			get { return((ISessionQueueInternal)this.m_sessionQueue); }
			set { this.m_sessionQueue = value; }
		}

		public int MaxConnections
		{
			get { return(this.m_maxConnections); }
			set { this.m_maxConnections = value; }
		}

		string IPrintServerPublic.ThreadName
		{
			get { return(this.m_threadName); }
			set { this.m_threadName = value; }
		}

		// Indicates to any loops if the thread's project has been stopped.
		// The Stop() method sets this to false.
		public virtual bool KeepGoing
		{
			get { return(this.m_keepGoing); }
			set { this.m_keepGoing = value; }
		}
		
		Garderio.Emulators.CommunicationsPipe.ICommunicationPipePublic IPrintServerPublic.CommunicationPipe
		{
			get { return(this.m_communicationPipe); }
			set { this.m_communicationPipe = value; }
		}
		Garderio.Emulators.CommunicationsPipe.ICommunicationPipePublic IPrintServerPrivate.CommunicationPipe
		{
			get { return(this.m_communicationPipe); }
			set { this.m_communicationPipe = value; }
		}

		bool IPrintServerPublic.SupportRaw
		{
			get { return(this.m_supportRaw); }
			set { this.m_supportRaw = value; }
		}
		bool IPrintServerPrivate.SupportRaw
		{
			get { return(this.m_supportRaw); }
			set { this.m_supportRaw = value; }
		}

		int IPrintServerPublic.JobDataTimeout
		{
			get {return(this.m_jobDataTimeout);}
			set {this.m_jobDataTimeout = value;}
		}
		int IPrintServerPrivate.JobDataTimeout
		{
			get {return(this.m_jobDataTimeout);}
			set {this.m_jobDataTimeout = value;}
		}

		protected string IpAddress
		{
			set { this.m_ipAddress = value; }
			get { return(this.m_ipAddress); }
		}


		// dispose code
		~CPrintServerBase()
		{
			this.Dispose(false);
		}

		// Call Dispose(true) to clean up it and all dependent objects
		public virtual void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if(this.m_isDisposed == false)
			{
				if(disposing)
				{
					this.DisposeManagedObjects();
				}
				this.DisposeUnmanagedObjects();
				this.m_isDisposed = true;
			}
		}
		protected virtual void DisposeUnmanagedObjects()
		{
			if(this.m_mainPollingSignal != null)
			{
				this.m_mainPollingSignal.Close();
				this.m_mainPollingSignal = null;
			}
			if(this.m_threadDoneSignal != null)
			{
				this.m_threadDoneSignal.Close();
				this.m_threadDoneSignal = null;
			}

			if(this.m_rawConnectionManager != null)
			{
				this.m_rawConnectionManager.Dispose();
				this.m_rawConnectionManager = null;
			}

			if(this.m_dataConnectionManager != null)
			{
				this.m_dataConnectionManager.Dispose();
				this.m_dataConnectionManager = null;
			}

			if(this.m_commandConnectionManager != null)
			{
				this.m_commandConnectionManager.Dispose();
				this.m_commandConnectionManager = null;
			}

			if(this.m_sessionQueue != null)
			{
				this.m_sessionQueue.Dispose();
				this.m_sessionQueue = null;

			}

			if(this.m_commandBufferFromPrintServer != null)
			{
				Delegate[] delegates = this.m_commandBufferFromPrintServer.GetInvocationList();
				foreach(Delegate del in delegates)
				{
					try
					{
						this.m_commandBufferFromPrintServer -= (Garderio.Emulators.CommunicationsPipe.CommandBufferFromPrintServerEventHandler) del;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CPrintServerBase.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}
				}
				this.m_commandBufferFromPrintServer = null;
			}

			if(this.m_dataBufferFromPrintServer != null)
			{
				Delegate[] delegates = this.m_dataBufferFromPrintServer.GetInvocationList();
				foreach(Delegate del in delegates)
				{
					try
					{
						this.m_dataBufferFromPrintServer -= (Garderio.Emulators.CommunicationsPipe.DataBufferFromPrintServerEventHandler) del;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CPrintServerBase.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}
				}
				this.m_dataBufferFromPrintServer = null;
			}

			if(this.m_dataPacketFromPortMonitor != null)
			{
				Delegate[] delegates = this.m_dataPacketFromPortMonitor.GetInvocationList();
				foreach(Delegate del in delegates)
				{
					try
					{
						this.m_dataPacketFromPortMonitor -= (DataPacketFromPortMonitorEventHandler) del;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CPrintServerBase.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}
				}
				this.m_dataPacketFromPortMonitor = null;
			}

			if(this.PrintServerJobComplete != null)
			{
				Delegate[] delegates = this.PrintServerJobComplete.GetInvocationList();
				foreach(Delegate del in delegates)
				{
					try
					{
						this.PrintServerJobComplete -= (PrintServerJobCompleteEventHandler) del;
					}
					catch(Exception e)
					{
						PrintServerTrace.TraceInfo("CPrintServerBase.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}
				}
				this.PrintServerJobComplete = null;
			}
		}
		protected virtual void DisposeManagedObjects()
		{
		}
	}







	// Moved as class can't be created in base class
	public class C102PrintServer : CPrintServerBase, IPrintServerInternal, IPrintServerPublic, Garderio.Emulators.CommunicationsPipe.IServerPipe_ServerSide, Garderio.Emulators.CommunicationsPipe.IServerPipeDataServerSide, Garderio.Emulators.CommunicationsPipe.IServerPipeCommandServerSide, IPrintServerPrivate, IDisposable
	{
		public C102PrintServer(PrinterInstanceConfig printerInstanceInfo) : base(printerInstanceInfo)
		{
			PrintServerTrace.TraceInfo("C102PrintServer: Print Server Emulator created");
		}

		public C102PrintServer(PrinterInstanceConfig printerInstanceInfo, string ipAddress) : base(printerInstanceInfo, ipAddress)
		{
			PrintServerTrace.TraceInfo("C102PrintServer: Print Server Emulator created");
		}

		public override void CreateSubObjects()
		{
			IPrintServerPrivate printServerPrivate = this;
			printServerPrivate.CommandConnectionManager = new C102CommandConnectionManager(new CCommandConnectionManagerBase.CommandPathObjectCreationDelegate(this.CommandPathObjectCreationHandler), this.PrinterInstanceInfo.PortNumber + 2, this, this.IpAddress);	// +2 allows for special printers with online services to use their own DataPath
			base.CreateSubObjects();
		}
	}
}
