/*
 * Relays byte buffers between a printer side and a print-server side through one queue that a
 * single polling loop drains. Each inbound handler copies its buffer, tags it with its source,
 * enqueues it in a locked queue wrapper and sets an auto-reset signal. The loop then wakes, drains
 * the queue in arrival order and raises the matching outbound event toward the opposite side.
 * ThreadStartHandler creates the queue and signals and then runs the loop on the calling thread,
 * so it must be running before buffers arrive. Stop clears the loop flag, wakes the loop, waits
 * for the done signal and closes the signals; Dispose closes any handles left and drops every
 * subscriber.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	using System;
	using System.Collections;
	using System.Threading;
	using System.Diagnostics;
	
	//=================================================================================================================
	// A communications pipe between to dis-similar communications interface modules
	//-----------------------------------------------------------------------------------------------------------------
    public class CCommunicationPipe :
    	ICommunicationPipeInternal,		//IM
	    IDisposable		
    {
		//=================================================================================================================
		// Constants
		//-----------------------------------------------------------------------------------------------------------------
		public const int STOP_TIMEOUT	= 5;	//  Seconds to wait for threads to shut down
		
		//=================================================================================================================
		// IDisposable
		//-----------------------------------------------------------------------------------------------------------------
		bool is_disposed = false;
		
		//=================================================================================================================
		// Switch for main polling loop
		//-----------------------------------------------------------------------------------------------------------------
		bool		 m_keepGoing = false;
		
		//=================================================================================================================
		// The one communication pipe thread
		//-----------------------------------------------------------------------------------------------------------------
		Thread		 m_thread;
		/// <summary>
		/// Source tag stored with each queued buffer; MainPollingLoop switches on it to choose the
		/// outbound event, and each source is routed to the other side.
		/// </summary>
		public enum MainPollingEventsSeenType
		{
			/// <summary>
			/// Printer data, raised as DataBufferToPrintServer.
			/// </summary>
			DATA_FROM_PRINTER			= 0x00,
			/// <summary>
			/// Printer command, raised as CommandBufferToPrintServer.
			/// </summary>
			COMMAND_FROM_PRINTER		= 0x01,
			/// <summary>
			/// Print-server data, raised as DataBufferToPrinter.
			/// </summary>
			DATA_FROM_PRINT_SERVER		= 0x02,
			/// <summary>
			/// Print-server command, raised as CommandBufferToPrinter.
			/// </summary>
			COMMAND_FROM_PRINT_SERVER	= 0x03
		}
		
		/// <summary>
		/// Read-only pairing of a source tag with the copied byte array, or null, that a handler
		/// queued; the loop casts the object back to byte[] when it dispatches.
		/// </summary>
		private class MainPollingEventEncapsulationType
		{
			//=============================================================================================================
			// Constructors
			//-------------------------------------------------------------------------------------------------------------
			public MainPollingEventEncapsulationType(MainPollingEventsSeenType theEvent, object theObject)
			{
				m_eventSeen = theEvent;
				m_objectMarriedToEvent = theObject;
			}
			
			//=============================================================================================================
			// The event that was kicked in the main polling loop
			//-------------------------------------------------------------------------------------------------------------
			MainPollingEventsSeenType m_eventSeen;
			public MainPollingEventsSeenType EventSeen
			{
				get
				{
					return m_eventSeen;
				}
			}
			
			//=============================================================================================================
			// The event object that was kicked in the main polling loop
			//-------------------------------------------------------------------------------------------------------------
			object m_objectMarriedToEvent;
			public object ObjectMarriedToEvent
			{
				get
				{
					return m_objectMarriedToEvent;
				}
			}
		}
		//=================================================================================================================
		// Thread-Started Flag
		//-----------------------------------------------------------------------------------------------------------------
		bool		 m_threadsStarted = false;
		
		//=================================================================================================================
		// Thread Name for Debugging
		//-----------------------------------------------------------------------------------------------------------------
		string		 m_threadName	= null;
		/// <summary>
		/// Used only inside trace messages to tell pipe instances apart; it is never assigned to
		/// the thread passed to Start.
		/// </summary>
		public string ThreadName
		{
			get
			{
				return m_threadName;
			}
			set
			{
				m_threadName = value;
			}
		}
				
		//=================================================================================================================
		// The communication interface Pass-Thru Event Handlers
		//-----------------------------------------------------------------------------------------------------------------
		CommandBufferToPrintServerEventHandler	m_commandBufferToPrintServer	= null;
		DataBufferToPrintServerEventHandler		m_dataBufferToPrintServer		= null;
		/// <summary>
		/// The four handler fields back the outbound events; the Fire methods invoke them on the
		/// polling thread, so a slow subscriber delays every event still queued behind it.
		/// </summary>
		ParallelDataBufferToPrinterEventHandler	m_dataBufferToPrinter			= null;
		CommandBufferToPrinterEventHandler		m_commandBufferToPrinter		= null;
		
		//=================================================================================================================
		// The communication interface Pass-Thru Event Handlers
		//-----------------------------------------------------------------------------------------------------------------
		event ParallelDataBufferToPrinterEventHandler IHostPrinterDataHostSide.DataBufferToPrinter
		{
			// Explicit implementation: code can subscribe only through an IHostPrinterDataHostSide
			// reference, not through the class type.
			add
			{
				m_dataBufferToPrinter += value;
			}
			
			remove
			{
				m_dataBufferToPrinter -= value;
			}
		}
		
		//=================================================================================================================
		// The Pass-Thru Event Dispatch Routines
		//-----------------------------------------------------------------------------------------------------------------
		private void FireDataBufferToPrinter(ParallelDataBufferToPrinterEventArgs dataBufferToPrinterArgs)
		{
			// With no subscribers the delegate is null and the buffer is dropped; otherwise every
			// subscriber runs in turn on the polling thread, with this pipe as sender.
			if(null != m_dataBufferToPrinter)
			{
				m_dataBufferToPrinter(this, dataBufferToPrinterArgs);
			}
		}
		
		/// <summary>
		/// Explicit implementation, reachable only through an IHostPrinterCommandHostSide
		/// reference.
		/// </summary>
		event CommandBufferToPrinterEventHandler IHostPrinterCommandHostSide.CommandBufferToPrinter
		{
			add
			{
				m_commandBufferToPrinter += value;
			}
			
			remove
			{
				m_commandBufferToPrinter -= value;
			}
		}
		
		private void FireCommandBufferToPrinter(CommandBufferToPrinterEventArgs commandBufferToPrinterArgs)
		{
			if(null != m_commandBufferToPrinter)
			{
				m_commandBufferToPrinter(this, commandBufferToPrinterArgs);
			}
		}
		
		/// <summary>
		/// Explicit implementation, reachable only through an IServerPipeDataPipeSide reference.
		/// </summary>
		event DataBufferToPrintServerEventHandler IServerPipeDataPipeSide.DataBufferToPrintServer
		{
			add
			{
				m_dataBufferToPrintServer += value;
			}
			
			remove
			{
				m_dataBufferToPrintServer -= value;
			}
		}
		
		private void FireDataBufferToPrintServer(DataBufferToPrintServerEventArgs dataBufferToPrintServerArgs)
		{
			if(null != m_dataBufferToPrintServer)
			{
				m_dataBufferToPrintServer(this, dataBufferToPrintServerArgs);
			}
		}
		
		/// <summary>
		/// Explicit implementation, reachable only through an IServerPipeCommandPipeSide reference.
		/// </summary>
		event CommandBufferToPrintServerEventHandler IServerPipeCommandPipeSide.CommandBufferToPrintServer
		{
			add
			{
				m_commandBufferToPrintServer += value;
			}
			
			remove
			{
				m_commandBufferToPrintServer -= value;
			}
		}
		
		private void FireCommandBufferToPrintServer(CommandBufferToPrintServerEventArgs commandBufferToPrintServerArgs)
		{
			if(null != m_commandBufferToPrintServer)
			{
				m_commandBufferToPrintServer(this, commandBufferToPrintServerArgs);
			}
		}
		
		//=================================================================================================================
		// Message Able?
		//-----------------------------------------------------------------------------------------------------------------
		AutoResetEvent	m_commandPipeAvailableSignal	= null;
		/// <summary>
		/// ThreadStartHandler replaces any value assigned here with a new signal created in the set
		/// state, and Stop closes whatever object this holds; the class itself never waits on it or
		/// sets it.
		/// </summary>
		public AutoResetEvent CommandPipeAvailableSignal
		{
			get
			{
				return m_commandPipeAvailableSignal;
			}
			
			set
			{
				m_commandPipeAvailableSignal = value;
			}
		}
		
		//=================================================================================================================
		// This event handler simply passes the event along to the main polling loop
		//-----------------------------------------------------------------------------------------------------------------
		public	void DataBufferFromPrinterEventHandler(object sender,
													   ParallelDataBufferFromPrinterEventArgs dataBufferFromPrinterArgs)
		{
			// A null args object is ignored and nothing is queued.
			if(dataBufferFromPrinterArgs != null)
			{
				// Unlike the other three handlers, a null Buffer here produces no event at all, so
				// this path never sends a null data buffer on to the print server.
				if(dataBufferFromPrinterArgs.Buffer != null)
				{
					//-------------------------------------------------------------------------------------------------
					// Create a buffer to pass along in the main polling loop
					//-------------------------------------------------------------------------------------------------
					byte[] buffer = new byte[dataBufferFromPrinterArgs.Buffer.Length];
					
					//-------------------------------------------------------------------------------------------------
					// Copy the buffer-to-print-server into the buffer
					//-------------------------------------------------------------------------------------------------
					if(dataBufferFromPrinterArgs.Buffer != null)
					{
						// Because of the copy, the caller may reuse or overwrite its array once
						// this returns; for example, a 512-byte read buffer is duplicated into a
						// fresh 512-byte array before it is queued.
						dataBufferFromPrinterArgs.Buffer.CopyTo(buffer, 0);
					}
					
					//-------------------------------------------------------------------------------------------------
					// Enqueue the event to be taken care of by the main polling loop
					//-------------------------------------------------------------------------------------------------
					MainPollingEventEncapsulationType theEvent = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.DATA_FROM_PRINTER, buffer);
					// The enqueue must come before Set. In the reverse order the loop could wake,
					// find the queue empty and go back to waiting, leaving this item until the
					// next signal. This line assumes ThreadStartHandler has already created the
					// queue and the signal.
					m_syncedEventQueue.Enqueue(theEvent);
					
					//-------------------------------------------------------------------------------------------------
					// Pass the main polling signal set to kick the loop out of the Wait state
					//-------------------------------------------------------------------------------------------------
					m_mainPollingSignal.Set();
				}
			}
		}
		
		//=================================================================================================================
		// This event handler simply passes the event along to the main polling loop
		//-----------------------------------------------------------------------------------------------------------------
		public	void CommandBufferFromPrinterEventHandler(object sender,
														  CommandBufferFromPrinterEventArgs commandBufferFromPrinterArgs)
		{
			// Runs on the caller's thread; only the copy and the enqueue happen here, and the
			// event is raised later on the polling thread.
			if(commandBufferFromPrinterArgs != null)
			{
				//-------------------------------------------------------------------------------------------------
				// Create a buffer to pass along in the main polling loop
				//-------------------------------------------------------------------------------------------------
				byte[] buffer = null;
				
				// A null Buffer is still queued, so CommandBufferToPrintServer subscribers can
				// receive args built from null.
				if(commandBufferFromPrinterArgs.Buffer != null)
				{
					buffer = new byte[commandBufferFromPrinterArgs.Buffer.Length];
					
					//-------------------------------------------------------------------------------------------------
					// Copy the buffer-to-print-server into the buffer
					//-------------------------------------------------------------------------------------------------
					commandBufferFromPrinterArgs.Buffer.CopyTo(buffer, 0);
				}
				else
				{
					buffer = null;
				}
				
				//-------------------------------------------------------------------------------------------------
				// Enqueue the event to be taken care of by the main polling loop
				//-------------------------------------------------------------------------------------------------
				MainPollingEventEncapsulationType theEvent = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.COMMAND_FROM_PRINTER, buffer);
				// Only this handler checks for the queue and the signal. Before ThreadStartHandler
				// runs, or after Stop has cleared them, the command is dropped without an
				// exception.
				if(m_syncedEventQueue != null)
				{
					m_syncedEventQueue.Enqueue(theEvent);
				}
				
				//-------------------------------------------------------------------------------------------------
				// Pass the main polling signal set to kick the loop out of the Wait state
				//-------------------------------------------------------------------------------------------------
				if(m_mainPollingSignal != null)
				{
					// Without this Set the queued command would wait until some later event woke
					// the loop.
					m_mainPollingSignal.Set();
				}
			}
		}
		
		//=================================================================================================================
		// This event handler simply passes the event along to the main polling loop
		//-----------------------------------------------------------------------------------------------------------------
		public	void DataBufferFromPrintServerEventHandler(object sender,
														   DataBufferFromPrintServerEventArgs dataBufferFromPrintServerArgs)
		{
			// Same copy, enqueue and signal pattern as the printer handlers, tagged so that the
			// loop raises DataBufferToPrinter.
			if(dataBufferFromPrintServerArgs != null)
			{
				//-------------------------------------------------------------------------------------------------
				// Create a buffer to pass along in the main polling loop
				//-------------------------------------------------------------------------------------------------
				byte[] buffer;
				
				// A null Buffer is queued as null rather than dropped, unlike the printer data
				// path.
				if(dataBufferFromPrintServerArgs.Buffer != null)
				{
					buffer = new byte[dataBufferFromPrintServerArgs.Buffer.Length];
					
					//-------------------------------------------------------------------------------------------------
					// Copy the buffer-to-print-server into the buffer
					//-------------------------------------------------------------------------------------------------
					dataBufferFromPrintServerArgs.Buffer.CopyTo(buffer, 0);
				}
				else
				{
					buffer = null;
				}
				
				//-------------------------------------------------------------------------------------------------
				// Enqueue the event to be taken care of by the main polling loop
				//-------------------------------------------------------------------------------------------------
				MainPollingEventEncapsulationType theEvent = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.DATA_FROM_PRINT_SERVER, buffer);
				// Throws NullReferenceException if called before ThreadStartHandler has created
				// the queue, or after Stop has cleared it.
				m_syncedEventQueue.Enqueue(theEvent);
				
				//-------------------------------------------------------------------------------------------------
				// Pass the main polling signal set to kick the loop out of the Wait state
				//-------------------------------------------------------------------------------------------------
				m_mainPollingSignal.Set();
			}
		}
		
		//=================================================================================================================
		// This event handler simply passes the event along to the main polling loop
		//-----------------------------------------------------------------------------------------------------------------
		public	void CommandBufferFromPrintServerEventHandler(object sender,
															  CommandBufferFromPrintServerEventArgs commandBufferFromPrintServerArgs)
		{
			if(commandBufferFromPrintServerArgs != null)
			{
				//-------------------------------------------------------------------------------------------------
				// Create a buffer to pass along in the main polling loop
				//-------------------------------------------------------------------------------------------------
				byte[] buffer;
				
				// Copied for the same reason as the other handlers: the loop reads the array
				// later, on another thread.
				if(commandBufferFromPrintServerArgs.Buffer != null)
				{
					buffer = new byte[commandBufferFromPrintServerArgs.Buffer.Length];
					
					//-------------------------------------------------------------------------------------------------
					// Copy the buffer-to-print-server into the buffer
					//-------------------------------------------------------------------------------------------------
					commandBufferFromPrintServerArgs.Buffer.CopyTo(buffer, 0);
				}
				else
				{
					buffer = null;
				}
				
				//-------------------------------------------------------------------------------------------------
				// Enqueue the event to be taken care of by the main polling loop
				//-------------------------------------------------------------------------------------------------
				MainPollingEventEncapsulationType theEvent = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.COMMAND_FROM_PRINT_SERVER, buffer);
				// Several calls before the loop wakes collapse into one signal, because an
				// AutoResetEvent holds only a single set state, but the loop drains until the
				// queue is empty. For example, three commands queued back to back cause one
				// wake-up and three dispatches, in arrival order.
				m_syncedEventQueue.Enqueue(theEvent);
				
				//-------------------------------------------------------------------------------------------------
				// Pass the main polling signal set to kick the loop out of the Wait state
				//-------------------------------------------------------------------------------------------------
				m_mainPollingSignal.Set();
			}
		}
		
		//=================================================================================================================
		// Main Polling Loop Event Queue
		//-----------------------------------------------------------------------------------------------------------------
		Queue	m_notSyncedEventQueue	= null;
		/// <summary>
		/// Every Enqueue, Count and Dequeue goes through m_syncedEventQueue, the locked wrapper
		/// around m_notSyncedEventQueue.
		/// </summary>
		Queue	m_syncedEventQueue		= null;
		
		//=================================================================================================================
		// The Main Event Signal
		//-----------------------------------------------------------------------------------------------------------------
		AutoResetEvent m_mainPollingSignal	= null;
		
		//=================================================================================================================
		// Thread Done Signal
		//-----------------------------------------------------------------------------------------------------------------
		AutoResetEvent m_threadDoneSignal	= null;
		
		//=================================================================================================================
		// ThreadStartHandler
		//-----------------------------------------------------------------------------------------------------------------
	    public	virtual void ThreadStartHandler()
		{
	    	//-------------------------------------------------------------------------------------------------
	    	// Create the main polling signal for the loop
	    	//-------------------------------------------------------------------------------------------------
	    	m_mainPollingSignal = new AutoResetEvent(false);
	    	
	    	//-------------------------------------------------------------------------------------------------
	    	// Create the command pipe availability signal
	    	//-------------------------------------------------------------------------------------------------
	    	m_commandPipeAvailableSignal = new AutoResetEvent(true);
			
	    	//-------------------------------------------------------------------------------------------------
	    	// Create the event queue
	    	//-------------------------------------------------------------------------------------------------
			m_notSyncedEventQueue = new Queue();
			// Queue.Synchronized locks around each single call, so enqueues from handler threads
			// and dequeues on this thread do not interleave inside the queue.
			m_syncedEventQueue = Queue.Synchronized(m_notSyncedEventQueue);
			// Each call to ThreadStartHandler builds new signals and a new queue, so objects left
			// from an earlier run are replaced, not reused.
			m_syncedEventQueue.Clear();
			
	    	//-------------------------------------------------------------------------------------------------
	    	// Create the thread done signal
	    	//-------------------------------------------------------------------------------------------------
			m_threadDoneSignal = new AutoResetEvent(false);
			
	    	//-------------------------------------------------------------------------------------------------
	    	// Loop on command buffer given event logic
	    	//-------------------------------------------------------------------------------------------------
			m_keepGoing = true;
			// Blocks this thread until Stop clears m_keepGoing and sets the polling signal; only
			// after that does control reach the done signal that Stop is waiting for.
			MainPollingLoop();	//  Loop until keepGoing is set

			//-------------------------------------------------------------------------------------------------
	    	// The thread times out on the wait and detects m_keepGoing == false
	    	//-------------------------------------------------------------------------------------------------
			if(m_threadDoneSignal != null)
			{
				//-------------------------------------------------------------------------------------------------
		    	// Set the thread done signal
		    	//-------------------------------------------------------------------------------------------------
				m_threadDoneSignal.Set();
			}
		}

		//=================================================================================================================
		// Start
		//-----------------------------------------------------------------------------------------------------------------
		public virtual void Start(Thread thread)
		{
			// Start records the thread and writes trace messages, but it neither starts that
			// thread nor runs the loop. The loop runs only on whatever thread calls
			// ThreadStartHandler.
			CCommunicationPipeTrace.TraceInfo("CommunicationPipe.Start: Starting Threads {0}", m_threadName);
			m_thread = thread;
			// With m_threadsStarted set, a repeat call skips the create and start steps, yet
			// m_thread is still overwritten each time; Stop clears the flag, so a later Start
			// takes those steps again.
			if(!m_threadsStarted)
			{
				// CreateThreads and StartThreads only write trace messages.
				CreateThreads();
				StartThreads();
				m_threadsStarted = true;
			}
		}
		
		//=================================================================================================================
		// CreateThreads
		//-----------------------------------------------------------------------------------------------------------------
		void				CreateThreads()
		{
			// Trace output only; nothing is created.
			CCommunicationPipeTrace.TraceInfo("CommunicationPipe.CreateThreads: Creating Communication Pipe Threads {0}", m_threadName);
		}
		
		//=================================================================================================================
		// StartThreads
		//-----------------------------------------------------------------------------------------------------------------
		void				StartThreads()
		{
			// Trace output only; no thread is started here.
			CCommunicationPipeTrace.TraceInfo("CommunicationPipe.StartThreads: Starting Communication Pipe Threads {0}", m_threadName);
		}
		
		//=================================================================================================================
		// Stop
		//-----------------------------------------------------------------------------------------------------------------
		public virtual void Stop()
		{
			// Call Stop from a thread other than the polling one. It clears m_keepGoing and sets
			// the polling signal so that WaitOne returns and the while condition is checked again,
			// then waits for ThreadStartHandler to set the done signal. Called from an outbound
			// event subscriber, it would wait on the polling thread itself, which can never reach
			// that signal.
			CCommunicationPipeTrace.TraceInfo("CommunicationPipe.Stop: Stoping Communication Pipe Threads");
			// This branch only writes traces and resets the flag; the actual shutdown is the code
			// after it.
			if(m_threadsStarted)
			{
				StopThreads();
				EliminateThreads();
				m_threadsStarted = false;
			}
			
			//-------------------------------------------------------------------------------------------------
	    	// Tell the thread to die if it is still alive
	    	//-------------------------------------------------------------------------------------------------
			m_keepGoing = false;
			
			//-------------------------------------------------------------------------------------------------
	    	// Nothing more to stop if the thread has not made its signals yet, or is stopped already
	    	//-------------------------------------------------------------------------------------------------
			if(m_threadDoneSignal == null)
				return;
			
			//-------------------------------------------------------------------------------------------------
	    	// Set the main polling signal
	    	//-------------------------------------------------------------------------------------------------
			m_mainPollingSignal.Set();
			
			//-------------------------------------------------------------------------------------------------
	    	// Wait for the thread to end
	    	//-------------------------------------------------------------------------------------------------
	    	do
	    	{
	    	
	    	}while(!m_threadDoneSignal.WaitOne(new TimeSpan(0, 0, 0, STOP_TIMEOUT), false));
	    	
	    	//-------------------------------------------------------------------------------------------------
	    	// Now close the signals controlling the thread
	    	//-------------------------------------------------------------------------------------------------
	    	m_threadDoneSignal.Close();
	    	// Reached only after the done signal fires; the wait before it repeats in STOP_TIMEOUT
	    	// slices of 5 seconds with no overall limit, so Stop returns only once the loop has
	    	// ended.
	    	m_threadDoneSignal = null;
	    	m_mainPollingSignal.Close();
	    	// Nulling each field after Close makes a second Stop return at the null check and lets
	    	// DisposeUnmanagedObjects skip handles already closed.
	    	m_mainPollingSignal = null;
	    	m_commandPipeAvailableSignal.Close();
	    	m_commandPipeAvailableSignal = null;
			// Events still queued when the loop exited are dropped with the queue and never
			// raised, and handler calls after this point find a null queue.
			m_notSyncedEventQueue = null;
			m_syncedEventQueue = null;
		}
	    
	    //=================================================================================================================
		// StopThreads
		//-----------------------------------------------------------------------------------------------------------------
		void				StopThreads()
		{
			CCommunicationPipeTrace.TraceInfo("CommunicationPipe.StopThreads: Stoping Threads - {0}", m_threadName);
		}
		
		//=================================================================================================================
		// EliminateThreads
		//-----------------------------------------------------------------------------------------------------------------
		void				EliminateThreads()
		{
			CCommunicationPipeTrace.TraceInfo("CommunicationPipe.EliminateThreads: Destroying Any Threads - {0}", m_threadName);
		}
		
		//=================================================================================================================
		// MainPollingLoop
		//-----------------------------------------------------------------
	    public virtual void MainPollingLoop()
	    {
	    	//-------------------------------------------------------------------------------------------------
	    	// Loop on command buffer given event until commanded to stop in another thread
	    	//-------------------------------------------------------------------------------------------------
	    	while(m_keepGoing)
	    	{
		    	//-------------------------------------------------------------------------------------------------
		    	// Wait for the main polling signal
		    	//-------------------------------------------------------------------------------------------------
		    	if(m_mainPollingSignal.WaitOne())
		    	{
					// One wake-up drains the whole queue, so items that arrived while the loop was
					// busy are handled in the same pass. Dequeue after a nonzero Count cannot find
					// the queue empty, because only this loop removes items. An item queued after
					// Count reads zero is not lost: its Set leaves the signal set, and the next
					// WaitOne returns at once.
					while(m_syncedEventQueue.Count != 0)
					{
						// The cast holds because only MainPollingEventEncapsulationType objects
						// are ever enqueued.
						MainPollingEventEncapsulationType nextEvent = (MainPollingEventEncapsulationType) m_syncedEventQueue.Dequeue();
						
						//---------------------------------------------------------------------------------------------
						// Kick the correct event to the correct pass-thru event handler
						//---------------------------------------------------------------------------------------------
						switch(nextEvent.EventSeen)
						{
					    	// Printer traffic goes to the print server and print-server traffic to
					    	// the printer; data stays data and commands stay commands.
					    	case MainPollingEventsSeenType.DATA_FROM_PRINTER:
					    		CCommunicationPipeTrace.TraceInfo("CommunicationPipe.MainPollingLoop: Data from Printer: firing to print server " + m_threadName);
				    			// The array copied by the enqueuing handler is handed to the args
				    			// constructor; a stored null casts to null.
				    			FireDataBufferToPrintServer(new DataBufferToPrintServerEventArgs((byte[]) nextEvent.ObjectMarriedToEvent));
					    		break;

					    	case MainPollingEventsSeenType.COMMAND_FROM_PRINTER:
					    		// A command from the printer whose buffer was null is still raised
					    		// here, with null as the array.
					    		FireCommandBufferToPrintServer(new CommandBufferToPrintServerEventArgs((byte[]) nextEvent.ObjectMarriedToEvent));
				    			break;
					    			
					    	case MainPollingEventsSeenType.DATA_FROM_PRINT_SERVER:
					    		// Print-server data reaches DataBufferToPrinter subscribers on
					    		// this thread.
					    		FireDataBufferToPrinter(new ParallelDataBufferToPrinterEventArgs((byte[]) nextEvent.ObjectMarriedToEvent));
					    		break;
					    			
					    	case MainPollingEventsSeenType.COMMAND_FROM_PRINT_SERVER:
					    		// Print-server commands reach CommandBufferToPrinter subscribers
					    		// on this thread.
					    		FireCommandBufferToPrinter(new CommandBufferToPrinterEventArgs((byte[]) nextEvent.ObjectMarriedToEvent));
					    		break;
					    			
					    	// The handlers enqueue only the four tags above, so this branch does
					    	// nothing in practice; an unknown tag would simply be skipped.
					    	default:	//  Something is wrong
					    		break;
						}
						
						//---------------------------------------------------------------------------------------------
						// Throw away reference
						//---------------------------------------------------------------------------------------------
						nextEvent = null;
						
						//---------------------------------------------------------------------------------------------
						// Release the thread to do something else
						//---------------------------------------------------------------------------------------------
						Thread.Sleep(0);
					}
				}
			}
		}
		
		//==============================================================================================
		// Public Constructors
		//----------------------------------------------------------------------------------------------
		public CCommunicationPipe()
		 {
		 }

		//===========================================================================
		// Finalizer
		//---------------------------------------------------------------------------
		~CCommunicationPipe()
		{
		 	// The finalizer passes false, so DisposeManagedObjects is skipped, but signals are
		 	// still closed and subscribers still dropped.
		 	Dispose (false);
		}
		
		//===========================================================================
		// Main Entry into the Dispose routine for consumers
		//---------------------------------------------------------------------------
		public void Dispose()
		{
		  	// Dispose closes the signals but neither clears m_keepGoing nor wakes the loop, so
		  	// call Stop first to end the polling thread before its signals are closed.
		  	Dispose (true);
		  	// After an explicit Dispose the finalizer no longer runs, so the cleanup is not
		  	// repeated from the finalizer thread.
		  	GC.SuppressFinalize (this);
		}
		
		//===========================================================================
		// Main Dispose routine
		//---------------------------------------------------------------------------
		void Dispose (bool disposing)
		{
			// Guards against a second Dispose call repeating the cleanup.
			if(!is_disposed)
			{
				if(disposing)
				{
					//-------------------------------------------------------------------
					// Delete any managed objects here ------------------------------------
					//-------------------------------------------------------------------
					DisposeManagedObjects();
				}
				
				//---------------------------------------------------------------------------
				// Delete any unmanaged objects here --------------------------------------------
				//---------------------------------------------------------------------------
				DisposeUnmanagedObjects();
			
				is_disposed = true;
			}
		}
		
		//=================================================================================================================
		// Clean up
		//-----------------------------------------------------------------------------------------------------------------
		void DisposeUnmanagedObjects()
		{
			//-------------------------------------------------------------------------------------------------
	    	// Destroy the communication pipe available signal
	    	//-------------------------------------------------------------------------------------------------
	    	if(m_commandPipeAvailableSignal != null)
	    	{
		    	// Each handle is checked for null because Stop may already have closed and cleared
		    	// it.
		    	m_commandPipeAvailableSignal.Close();
	    		m_commandPipeAvailableSignal = null;
	    	}
	    	
			//-------------------------------------------------------------------------------------------------
	    	// Destroy the main polling signal
	    	//-------------------------------------------------------------------------------------------------
	    	if(m_mainPollingSignal != null)
	    	{
		    	m_mainPollingSignal.Close();
	    		m_mainPollingSignal = null;
	    	}
	    	
	    	//-------------------------------------------------------------------------------------------------
	    	// Destroy the thread done signal
	    	//-------------------------------------------------------------------------------------------------
			if(m_threadDoneSignal != null)
			{
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}
			
			//---------------------------------------------------------------
			// Dispose of Invocations
			//---------------------------------------------------------------
			if(m_dataBufferToPrinter != null)
			{
				// Subscribers are removed one at a time from a snapshot of the invocation list,
				// and any exception is only traced. The field is then set to null regardless, so
				// no data subscriber survives disposal.
				Delegate[] list = m_dataBufferToPrinter.GetInvocationList();
				
				foreach(Delegate invocation in list)
				{
					try
					{
						m_dataBufferToPrinter -= (ParallelDataBufferToPrinterEventHandler) invocation;
					}
					catch(Exception e)
					{
						CCommunicationPipeTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}	
				}
				
				m_dataBufferToPrinter = null;
			}
			
			//---------------------------------------------------------------
			// Dispose of Invocations
			//---------------------------------------------------------------
			if(m_commandBufferToPrinter != null)
			{
				// Same removal for subscribers to the printer command event.
				Delegate[] list = m_commandBufferToPrinter.GetInvocationList();
				
				foreach(Delegate invocation in list)
				{
					try
					{
						m_commandBufferToPrinter -= (CommandBufferToPrinterEventHandler) invocation;
					}
					catch(Exception e)
					{
						CCommunicationPipeTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}	
				}
				
				m_commandBufferToPrinter = null;
			}
			
			//---------------------------------------------------------------
			// Dispose of Invocations
			//---------------------------------------------------------------
			if(m_dataBufferToPrintServer != null)
			{
				// Same removal for subscribers to the print-server data event.
				Delegate[] list = m_dataBufferToPrintServer.GetInvocationList();
				
				foreach(Delegate invocation in list)
				{
					try
					{
						m_dataBufferToPrintServer -= (DataBufferToPrintServerEventHandler) invocation;
					}
					catch(Exception e)
					{
						CCommunicationPipeTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}	
				}
				
				m_dataBufferToPrintServer = null;
			}
			
			//---------------------------------------------------------------
			// Dispose of Invocations
			//---------------------------------------------------------------
			if(m_commandBufferToPrintServer != null)
			{
				// Same removal for subscribers to the print-server command event.
				Delegate[] list = m_commandBufferToPrintServer.GetInvocationList();
				
				foreach(Delegate invocation in list)
				{
					try
					{
						m_commandBufferToPrintServer -= (CommandBufferToPrintServerEventHandler) invocation;
					}
					catch(Exception e)
					{
						CCommunicationPipeTrace.TraceInfo("CCommandConnection.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}	
				}
				
				m_commandBufferToPrintServer = null;
			}
		}
		
		//=================================================================================================================
		// Clean up
		//-----------------------------------------------------------------------------------------------------------------
		void DisposeManagedObjects()
		{
		}
    }
}
