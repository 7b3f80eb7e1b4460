/*
 * Runs one network printer emulator as three worker threads, for the communication pipe, the print
 * server and the printer engine, plus a polling loop that turns their completion events into
 * JobReceived and NetworkPrinterPagePrinted events for the host. Derived constructors set the
 * server and engine, then HookPrinterToServer creates the pipe and wires the events. Worker
 * callbacks only queue an event and set m_mainPollingSignal; MainPollingLoop, run by
 * ThreadStartHandler, drains the queue and raises host events on its own thread.
 * ThreadStartHandler must have created the queue and signals before workers raise events and
 * before Stop, which ends the loop and waits for it.
 */
using System;
using System.Collections;
using System.Threading;

using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrintJobDataParsers;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintServerEmulators;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	internal class CNetworkPrinterBase: IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic, IPrintJobListener, IPrinterEmulatorProcessingPublic, IDisposable
	{
        // Net Printer specific stuff

        private IPrintServerPublic m_printServer = null;
        /// <summary>
        /// The public and private views of PrintServer read and write the same field, so a value
        /// set through either is seen by both; the pipe and engine properties below follow the same
        /// pattern.
        /// </summary>
        IPrintServerPublic IGarderioNetworkPrinterEmulatorPublic.PrintServer
        {
            get { return m_printServer; }
            set { m_printServer = value; }
        }

        IPrintServerPublic IGarderioNetworkPrinterEmulatorPrivate.PrintServer
        {
            get { return m_printServer; }
            set { m_printServer = value; }
        }

        private ICommunicationPipePublic m_communicationPipe = null;
        ICommunicationPipePublic IGarderioNetworkPrinterEmulatorPublic.CommunicationPipe
        {
            get { return m_communicationPipe; }
            set { m_communicationPipe = value; }
        }

        ICommunicationPipePublic IGarderioNetworkPrinterEmulatorPrivate.CommunicationPipe
        {
            get { return m_communicationPipe; }
            set { m_communicationPipe = value; }
        }

        private IPrinterEmulatorPublic m_printerEngine = null;
        IPrinterEmulatorPublic IGarderioNetworkPrinterEmulatorPublic.PrinterEngine
        {
            get { return m_printerEngine; }
            set { m_printerEngine = value; }
        }

        IPrinterEmulatorPublic IGarderioNetworkPrinterEmulatorPrivate.PrinterEngine
        {
            get { return m_printerEngine; }
            set { m_printerEngine = value; }
        }

        private IPrinterInfoSourcePublic m_printerInfoSource = null;
		/// <summary>
		/// Passed into every host event's arguments so subscribers can tell which printer instance
		/// raised it.
		/// </summary>
		public PrinterInstanceConfig m_printerInstanceInfo = null;
        public PrinterInstanceConfig PrinterInstanceInfo
        {
            get
            {
                return m_printerInstanceInfo;
            }
        }
        /// <summary>
        /// Replaced by a new PrintJobInfo for each completed job, so it holds only the last job
        /// raised to the host.
        /// </summary>
        private PrintJobInfo m_marriedPrintJob = null;
        /// <summary>
        /// Used to suffix the worker thread names; for example 3 gives PrintServer_3.
        /// </summary>
        private int m_printerNumber;
        private byte[] m_totalBuffer = null;
        /// <summary>
        /// Stop clears this before it sets the polling signal. MainPollingLoop checks it after each
        /// wake to decide whether to wait again.
        /// </summary>
        private bool m_keepGoing = false;
        /// <summary>
        /// Keeps Start from creating a second set of threads. Stop checks it to decide whether
        /// there are threads to stop and abort.
        /// </summary>
        private bool m_threadsStarted = false;

        /// <summary>
        /// The thread fields are non-null from CreateThreads until EliminateThreads or
        /// DisposeUnmanagedObjects aborts and clears them.
        /// </summary>
        private Thread m_communicationPipeThread = null;
        private Thread m_printServerThread = null;
        private Thread m_printerEngineThread = null;

        private bool is_disposed = false;  // to detect redundant calls

        // synchronizing objects to control the flow of control the main thread with the two 
        // other threads, following each other.
        private AutoResetEvent m_threadDoneSignal;               // GarderioPrinter sets this where needed, main waits on it
        private AutoResetEvent m_mainPollingSignal;             // Main() signals this where needed, main waits on it

        private Queue m_notSyncedJobQueue;
        private Queue m_syncedJobQueue;
        private Queue m_notSyncedEventQueue;
        /// <summary>
        /// m_syncedEventQueue is a Queue.Synchronized wrapper over m_notSyncedEventQueue. Worker
        /// callbacks enqueue through it and the polling loop dequeues through it, so every access
        /// to the shared queue takes its lock.
        /// </summary>
        private Queue m_syncedEventQueue;

		/// <summary>
		/// Overloads that leave out details pass printer number 0 and the loopback address on to
		/// ConstructorCommon.
		/// </summary>
		public CNetworkPrinterBase( PrinterInstanceConfig printerInstanceInfo )
		{
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase: No printer info source");
            ConstructorCommon(printerInstanceInfo, null, 0, "127.0.0.1");
		}

        public CNetworkPrinterBase( PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource )
		{
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase: With printer info source");
            ConstructorCommon(printerInstanceInfo, printerInfoSource, 0, "127.0.0.1");
		}

        public CNetworkPrinterBase( PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber  )
		{
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase: With printer info source");
            ConstructorCommon(printerInstanceInfo, printerInfoSource, printerNumber, "127.0.0.1");
		}

        public CNetworkPrinterBase( PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress  )
		{
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase: With printer info source");
            ConstructorCommon(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress);
		}

        /// <summary>
        /// Stores the configuration, info source and printer number. It creates no threads, queues
        /// or signals; those come from CreateThreads and ThreadStartHandler.
        /// </summary>
        public void ConstructorCommon(PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress  )
        {
            // Save the printer info source
            m_printerInfoSource = printerInfoSource;
            m_printerInstanceInfo = printerInstanceInfo;
            // Use the saved PrintServerEmulator instance number
            m_printerNumber = printerNumber;
        }

        // Task Job received notifications 
        /////////////////////////////////////////////////////////////////////
        // Add and remove users of our event JobReceived
        /////////////////////////////////////////////////////////////////////
        public event JobReceivedEventHandler JobReceived;
        /////////////////////////////////////////////////////////////////////
        // Post the event to all the subscribers using our event wrapper
        /////////////////////////////////////////////////////////////////////
        protected void FirePrintServerJobReceived(JobReceivedEventArgs evJobReceivedEvent)
        {
            // When no host has subscribed, nothing is raised and the job goes no further.
            if (JobReceived != null)
            {
                NetworkPrinterTrace.TraceInfo("NetworkPrinterBase.FireJobReceived: firing job receieved event");
                // Fire the event with the required parameters
                JobReceived(this, evJobReceivedEvent);
            }
        }

        // Printer page processed
        /////////////////////////////////////////////////////////////////////
        // Add and remove users of our event PrinterPageReceived
        /////////////////////////////////////////////////////////////////////
        public event NetworkPrinterPagePrintedEventHandler NetworkPrinterPagePrinted;
        /////////////////////////////////////////////////////////////////////
        // Post the event to all the subscribers using our event wrapper
        /////////////////////////////////////////////////////////////////////
        protected void FirePrinterPageReceived(NetworkPrinterPagePrintedEventArgs evPrinterPageReceivedEvent)
        {
            if (NetworkPrinterPagePrinted != null)
            {
                NetworkPrinterTrace.TraceInfo("NetworkPrinterBase.FirePrinterPageReceived: firing job receieved event");
                // Fire the event with the required parameters
                NetworkPrinterPagePrinted(this, evPrinterPageReceivedEvent);
            }
        }

        // Job received events
        public void PrintServerJobCompleteEventHandler(object sender, PrintServerJobCompleteEventArgs evJobCompleteEvent)
        {
            // Runs on whichever thread raises PrintServerJobComplete. It only queues the buffers
            // and wakes the loop, which keeps host handlers off the print server's thread. It
            // needs the queue and signal created by ThreadStartHandler.
            EventEncapsulationType eventSeen = new EventEncapsulationType(EventsSeenType.PRINT_SERVER_JOB_RECEIVED, evJobCompleteEvent.Buffers);
            m_syncedEventQueue.Enqueue(eventSeen);
            m_mainPollingSignal.Set();
        }
        /// <summary>
        /// Works in two passes: the first sums the lengths to size the result, and the second
        /// copies each buffer at the running offset. For example, buffers of 3 and 5 bytes give an
        /// 8-byte array, with the second buffer starting at offset 3. An empty list gives an empty
        /// array. Every element must be a non-null byte array, or the cast or Length throws.
        /// </summary>
        public static byte[] AssembleJobBuffers(System.Collections.ArrayList buffers)
        {
            // Assemble the buffer array list in to a single byte array
            uint index;
            uint byteCount = 0;
            byte[] totalBuffer;
            byte[] receivedBuffer;
            for (index = 0; index < buffers.Count; index++)
            {
                receivedBuffer = (byte[])buffers[(int)index];
                byteCount += (uint)receivedBuffer.Length;
            }
            totalBuffer = new byte[byteCount];
            // Reset so that the same counter now tracks the copy offset into totalBuffer.
            byteCount = 0;
            for (index = 0; index < buffers.Count; index++)
            {
                receivedBuffer = (byte[])buffers[(int)index];
                receivedBuffer.CopyTo(totalBuffer, (int)byteCount);
                byteCount += (uint)receivedBuffer.Length;
            }
            return totalBuffer;
        }

        public void PrintServerJobCompleteIncidentHandler(System.Collections.ArrayList buffers)
        {
            NetworkPrinterTrace.TraceInfo("CNetworkPrinterBase.PrintServerJobCompleteIncidentHandler: Relaying the JobReceived to GarderioNetworkPrinter - time={0}", DateTime.Now.ToString());
            // A new job object is created even when buffers is null, but the host event is raised
            // only when there is data.
            m_marriedPrintJob = new PrintJobInfo();
            if (buffers != null)
            {
                m_marriedPrintJob.PrintData = AssembleJobBuffers(buffers);
                // Handlers run synchronously on the polling thread, so the loop takes no further
                // queued event until every JobReceived handler has returned.
                FirePrintServerJobReceived(new JobReceivedEventArgs(m_printerInstanceInfo, m_marriedPrintJob));
            }
        }

        // Job received events
        public void PrinterPageCompleteEventHandler(object sender, ParallelPrinterPagePrintedEventArgs evJobCompleteEvent)
        {
            // Uses the same hand-off as the job handler. The payload must be a
            // CParallelPrinterPage, because the polling loop casts it to that type.
            EventEncapsulationType eventSeen = new EventEncapsulationType(EventsSeenType.PRINTER_PAGE_RECEIEVED, evJobCompleteEvent.PrinterPage);
            m_syncedEventQueue.Enqueue(eventSeen);
            m_mainPollingSignal.Set();
        }

        public void PrinterPageCompleteIncidentHandler(CParallelPrinterPage printerPage)
        {
            /////////////////////////////////////////////////////////////////////
            // Get the info ready to fire the JobReceivedEvent
            /////////////////////////////////////////////////////////////////////
            NetworkPrinterTrace.TraceInfo("CNetworkPrinterBase.PrinterPageCompleteIncidentHandler: Relaying the PageReceived to GarderioNetworkPrinter");
            // Fire off the event, passing the host arguments
            FirePrinterPageReceived(new NetworkPrinterPagePrintedEventArgs(m_printerInstanceInfo, printerPage));
        }

        /// <summary>
        /// Runs on the caller's thread and blocks there until Stop ends the loop. It creates the
        /// signals and queues afresh on each run and marks the loop as running. When the loop
        /// returns, it sets m_threadDoneSignal so that Stop, which waits on it, can go on to close
        /// the signals.
        /// </summary>
        public virtual void ThreadStartHandler()
        {
            m_mainPollingSignal = new AutoResetEvent(false);
            m_notSyncedJobQueue = new Queue();
            // Queue.Synchronized returns a wrapper whose operations take a lock, which matters
            // because worker threads and the loop touch it concurrently.
            m_syncedJobQueue = Queue.Synchronized(m_notSyncedJobQueue);
            m_syncedJobQueue.Clear();
            m_notSyncedEventQueue = new Queue();
            m_syncedEventQueue = Queue.Synchronized(m_notSyncedEventQueue);
            m_syncedEventQueue.Clear();
            //////////////////////
            m_threadDoneSignal = new AutoResetEvent(false);
            m_keepGoing = true;
            MainPollingLoop();
            // Dispose may already have closed and cleared this signal, so it is set only when it
            // is still present.
            if (m_threadDoneSignal != null)
            {
                m_threadDoneSignal.Set();
            }
        }

        public virtual void Start()
        {
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase.Start: Starting the print server emulator");
            // On repeated calls this does nothing. The flag is set only after all three threads
            // have started.
            if (!m_threadsStarted)
            {
                CreateThreads();
                StartThreads();
                m_threadsStarted = true;
            }
        }

        // Wire the print server, the communication pipe and the printer engine together
        public void HookPrinterToServer()
        {
            // Requires PrintServer and PrinterEngine to be set already, since both are
            // dereferenced. Call it once: a second call adds another set of subscriptions, so
            // completed jobs and pages would each be queued twice.
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase.HookPrinterToServer: Creating the communication pipe");
            m_communicationPipe = new CCommunicationPipe();
            // The server gets the pipe here; the pipe's own thread is created later in
            // CreateThreads.
            m_printServer.CommunicationPipe = m_communicationPipe;

            // Commands and data from the pipe to the printer engine, and back
            m_communicationPipe.CommandBufferToPrinter += new CommandBufferToPrinterEventHandler(m_printerEngine.CommandBufferToPrinterEventHandler);
            m_printerEngine.CommandBufferFromPrinter += new CommandBufferFromPrinterEventHandler(m_communicationPipe.CommandBufferFromPrinterEventHandler);
            m_communicationPipe.DataBufferToPrinter += new ParallelDataBufferToPrinterEventHandler(m_printerEngine.ParallelDataBufferToPrinterEventHandler);
            m_printerEngine.ParallelDataBufferFromPrinter += new ParallelDataBufferFromPrinterEventHandler(m_communicationPipe.DataBufferFromPrinterEventHandler);

            // Commands from the pipe to the print server
            m_communicationPipe.CommandBufferToPrintServer += new CommandBufferToPrintServerEventHandler(m_printServer.CommandBufferToPrintServerEventHandler);

            // Finished jobs and printed pages to this emulator
            m_printServer.PrintServerJobComplete += new PrintServerJobCompleteEventHandler(PrintServerJobCompleteEventHandler);
            // Completion events go to the queueing handlers above rather than straight to the
            // host, so host events are raised from the polling thread.
            m_printerEngine.ParallelPrinterPagePrinted += new ParallelPrinterPagePrintedEventHandler(PrinterPageCompleteEventHandler);
        }

        /// <summary>
        /// Creates the threads without starting them. Each runs its component's ThreadStartHandler,
        /// and each is a background thread, so it does not keep the process alive. Names end with
        /// the printer number; for example 2 gives PrinterEngine_2.
        /// </summary>
        private void CreateThreads()
        {
            m_communicationPipeThread = new Thread(new ThreadStart(m_communicationPipe.ThreadStartHandler));
            m_communicationPipeThread.Name = "CommunicationPipe_" + m_printerNumber.ToString();
            m_communicationPipeThread.IsBackground = true;

            m_printServerThread = new Thread(new ThreadStart(m_printServer.ThreadStartHandler));
            m_printServerThread.Name = "PrintServer_" + m_printerNumber.ToString();
            m_printServerThread.IsBackground = true;

            m_printerEngineThread = new Thread(new ThreadStart(m_printerEngine.ThreadStartHandler));
            m_printerEngineThread.Name = "PrinterEngine_" + m_printerNumber.ToString();
            m_printerEngineThread.IsBackground = true;
        }

        /// <summary>
        /// Each component is handed its thread through Start before that thread begins, in the
        /// order pipe, server, engine.
        /// </summary>
        private void StartThreads()
        {
            ///////////////////////////////////////////////////////////////////////
            // Start the simulator running (indefinately)
            ///////////////////////////////////////////////////////////////////////
            m_communicationPipe.Start(m_communicationPipeThread);
            m_communicationPipeThread.Start();
            ///////////////////////////////////////////////////////////////////////
            // Start the print server running (indefinately)
            ///////////////////////////////////////////////////////////////////////
            m_printServer.Start(m_printServerThread);
            m_printServerThread.Start();
            ///////////////////////////////////////////////////////////////////////
            // Start the parallel printer emulator running (indefinately)
            ///////////////////////////////////////////////////////////////////////
            m_printerEngine.Start(m_printerEngineThread);
            m_printerEngineThread.Start();
        }

        public virtual void Stop()
        {
            NetworkPrinterTrace.TraceInfo("NetworkPrinterBase.Stop: Stoping the print server emulator");
            // The components are told to stop first, and then their threads are aborted and the
            // references cleared.
            if (m_threadsStarted)
            {
                StopThreads();
                EliminateThreads();
            }
            ///////////////////////////////////////////////////////////////////////
			// Stop the threads 
			///////////////////////////////////////////////////////////////////////
			m_keepGoing = false;
            // m_keepGoing is cleared before this set, so the woken loop drains any queued events,
            // sees the flag and exits instead of waiting again. WaitOne then blocks until
            // ThreadStartHandler reports that the loop has ended. Both signals must exist here, so
            // ThreadStartHandler must have run.
            m_mainPollingSignal.Set();
            m_threadDoneSignal.WaitOne();
            // Closed only after the wait, because the polling thread sets this signal just before
            // it returns.
            m_threadDoneSignal.Close();
            m_threadDoneSignal = null;
            // Done with this Event
            m_mainPollingSignal.Close();
            m_mainPollingSignal = null;
            // Null-out the job queues
            m_notSyncedJobQueue = null;
            // The next ThreadStartHandler run creates fresh queues and signals, so dropping these
            // references is enough.
            m_syncedJobQueue = null;
            // Null-out the event queues
            m_notSyncedEventQueue = null;
            m_syncedEventQueue = null;
        }

        private void StopThreads()
        {
            m_communicationPipe.Stop();
            // Stop the print server running (indefinately)
            m_printServer.Stop();
            // Stop the printer running (indefinately)
            m_printerEngine.Stop();
        }

        /// <summary>
        /// Thread.Abort forces each worker to end. The references are then cleared so that
        /// DisposeUnmanagedObjects finds nothing to abort a second time.
        /// </summary>
        private void EliminateThreads()
        {
            // Kill the print server thread (only way to stop it)
			m_printServerThread.Abort();
			m_printServerThread = null;
			// Kill the garderioPrinter thread (only way to stop it)
			m_printerEngineThread.Abort();
			m_printerEngineThread = null;
            // Kill the CommunicationPipe thread 
            m_communicationPipeThread.Abort();
            m_communicationPipeThread = null;
        }

        private void MainPollingLoop()
        {
			// The flag is read only between waits, so the loop notices a cleared flag only after
			// the signal is set.
			while (m_keepGoing)
			{
				// An AutoResetEvent wakes the loop once even if it was set several times while the
				// loop was busy. That is why the inner loop drains the whole queue instead of
				// handling one event per wake.
				if (m_mainPollingSignal.WaitOne()) // WaitOne for ever on the Signal that a job has arrived from a client
				{
                    while (m_syncedEventQueue.Count != 0)
                    {
                        EventEncapsulationType eventSeen = (EventEncapsulationType) (m_syncedEventQueue.Dequeue());

                        // SESSION_STATUS_CHANGED has no case here, so such an event would be
                        // dequeued and ignored.
                        switch (eventSeen.EventSeen)
                        {
                            case EventsSeenType.PRINT_SERVER_JOB_RECEIVED:
                                PrintServerJobCompleteIncidentHandler((ArrayList)(eventSeen.ObjectMarriedToEvent));
                                break;
                            case EventsSeenType.PRINTER_PAGE_RECEIEVED:
                                PrinterPageCompleteIncidentHandler((CParallelPrinterPage)(eventSeen.ObjectMarriedToEvent));
                                break;
                        }
                        eventSeen = null;
                        // Yields the rest of the time slice between events so that other ready
                        // threads can run.
                        Thread.Sleep(0);
                    }
				}
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, and then releases through the unmanaged path
        /// alone.
        /// </summary>
        ~CNetworkPrinterBase()
        {
            // Do not re-create Dispose clean-up code here.
            Dispose(false);
        }

        public virtual void Dispose()
        {
            // Do not change this code.  Put clean-up code in Dispose(bool disposing) below.
            Dispose(true);
            // Dispose has already done the work, so the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This guard makes any repeated Dispose call do nothing.
            if (!this.is_disposed)
            {
                if (disposing)
                {
                    DisposeManagedObjects();
                }

                // Runs on both the Dispose path and the finalizer path, unlike
                // DisposeManagedObjects.
                DisposeUnmanagedObjects();

                is_disposed = true;
            }
        }

        /// <summary>
        /// Releases in a fixed order. Worker threads still held are aborted first; Stop clears
        /// them, so these are the ones left when Stop did not run. Then the three components are
        /// disposed, the signals closed, and every host subscriber removed.
        /// </summary>
        protected virtual void DisposeUnmanagedObjects()
        {
            // This is where to dispose of the unmanaged objects (DLL imports)
            /////////////////////////////////////////////////////////////
            // Free up the communication pipe thread
            /////////////////////////////////////////////////////////////
            if (m_communicationPipeThread != null)
            {
                m_communicationPipeThread.Abort();
                m_communicationPipeThread = null;
            }

            /////////////////////////////////////////////////////////////
            // Free up the print server
            /////////////////////////////////////////////////////////////
            if (m_printServerThread != null)
            {
                m_printServerThread.Abort();
                m_printServerThread = null;
            }

            /////////////////////////////////////////////////////////////
            // Free up the printer thread
            /////////////////////////////////////////////////////////////
            if (m_printerEngineThread != null)
            {
                m_printerEngineThread.Abort();
                m_printerEngineThread = null;
            }

            // Each component is cast to IDisposable, so it must implement that interface or the
            // cast throws InvalidCastException.
            if (m_printServer != null)
            {
                ((IDisposable)m_printServer).Dispose();
                m_printServer = null;
            }

            if (m_communicationPipe != null)
            {
                ((IDisposable)m_communicationPipe).Dispose();
                m_communicationPipe = null;
            }

            if (m_printerEngine != null)
            {
                ((IDisposable)m_printerEngine).Dispose();
                m_printerEngine = null;
            }

            // This signal is still set when Stop has not run after ThreadStartHandler; Stop closes
            // and clears both signals itself.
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

            // Unwire ourself from the host - if wired
            if (NetworkPrinterPagePrinted != null)
            {
                // Get the event listeners list of the invocation list of delegates
                Delegate[] dels = NetworkPrinterPagePrinted.GetInvocationList();

                // For each delegate in the invocation list attempt to removeHandler
                // the delegate's method.
                foreach (Delegate del in dels)
                {
                    // Each handler is removed on its own, and a failure is logged without stopping
                    // the loop. The event is then set to null to drop anything left.
                    NetworkPrinterPagePrintedEventHandler currEvtListener = (NetworkPrinterPagePrintedEventHandler)del;
                    try
                    {
                        NetworkPrinterPagePrinted -= currEvtListener;
                    }
                    catch (Exception ex)
                    {
                        NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinter.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
                    }
                }
                NetworkPrinterPagePrinted = null;
            }

            // Unwire ourself from the host - if wired
            if (JobReceived != null)
            {
                // Get the event listeners list of the invocation list of delegates
                Delegate[] dels = JobReceived.GetInvocationList();

                // For each delegate in the invocation list attempt to removeHandler
                // the delegate's method.
                foreach (Delegate del in dels)
                {
                    // Unsubscribes JobReceived handlers the same way as the page handlers above.
                    JobReceivedEventHandler currEvtListener = (JobReceivedEventHandler)del;
                    try
                    {
                        JobReceived -= currEvtListener;
                    }
                    catch (Exception ex)
                    {
                        NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinter.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
                    }
                }
                JobReceived = null;
            }
        }

        /// <summary>
        /// Only drops references so the collector can reclaim the last job, the buffer and the
        /// queues; nothing here needs explicit release.
        /// </summary>
        protected virtual void DisposeManagedObjects()
        {
            // This is where we dispose managed resources
            if (m_marriedPrintJob != null)
            {
                m_marriedPrintJob = null;
            }

            if (m_totalBuffer != null)
            {
                m_totalBuffer = null;
            }

            ///////////////////////////////////////////////////////////////////////
            // Dispose of the Print Job receiver queues
            ///////////////////////////////////////////////////////////////////////
            if (m_notSyncedJobQueue != null)
            {
                m_notSyncedJobQueue = null;
            }

            if (m_syncedJobQueue != null)
            {
                m_syncedJobQueue = null;
            }

            ///////////////////////////////////////////////////////////////////////
            // Dispose of the Event receiver queues
            ///////////////////////////////////////////////////////////////////////
            if (m_notSyncedEventQueue != null)
            {
                m_notSyncedEventQueue = null;
            }

            if (m_syncedEventQueue != null)
            {
                m_syncedEventQueue = null;
            }
        }

        /// <summary>
        /// The kinds of work the polling loop can be handed. The job and page kinds are the ones
        /// queued and handled in this class.
        /// </summary>
        private enum EventsSeenType
        {
            SESSION_STATUS_CHANGED,
            PRINTER_PAGE_RECEIEVED,
            PRINT_SERVER_JOB_RECEIVED,
        }

        /// <summary>
        /// Pairs an event kind with its payload so one queue can carry both kinds. The loop casts
        /// the payload by kind: an ArrayList of byte arrays for jobs and a CParallelPrinterPage for
        /// pages.
        /// </summary>
        private class EventEncapsulationType
        {
            private EventsSeenType m_eventSeen;
            private Object m_objectMarriedToEvent;

            public EventEncapsulationType(EventsSeenType theEvent, Object theObject)
            {
                m_eventSeen = theEvent;
                m_objectMarriedToEvent = theObject;
            }

            public EventsSeenType EventSeen
            {
                get { return m_eventSeen; }
            }

            public Object ObjectMarriedToEvent
            {
                get { return m_objectMarriedToEvent; }
            }
        }
    }
}
