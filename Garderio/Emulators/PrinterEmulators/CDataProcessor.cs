using System;
using System.Collections;
using System.Threading;

using Garderio.Emulators.PrintJobDataParsers;
using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// CDataProcessor does everything the printer needs to do with the information sent to it.  This includes
	/// parsing data and passing the parse results on to the printer engine.  Data buffers handed to it are
	/// queued and processed on its own thread.
	/// </summary>
	/// <remarks>
	///		<para>Name: CDataProcessor.cs</para>
	/// </remarks>
	internal class CDataProcessor : IDataProcessorInternal
	{
		/// <summary>
		/// Minimum amount of time from the start of a job until it is considered really complete; animation
		/// and other temporal requirements.
		/// </summary>
		private const int MIN_JOB_TIME = 5000;

		/// <summary>
		/// The increment by which to extend the job and to continue any other temporal incremental requirements.
		/// </summary>
		private const int MIN_JOB_INCREMENT = 3000;

		/// <summary>
		/// Seconds per wait in Stop. Stop repeats the wait until the thread signals, so this sets
		/// the retry interval and does not cap the total wait.
		/// </summary>
		internal const int STOP_TIMEOUT = 5;	// timeout to wait for the thread to finish

		// queue internal to CDataProcessor
		private Queue					m_notSyncedEventQueue;
		/// <summary>
		/// Synchronized wrapper over m_notSyncedEventQueue; both names reach the same storage, and
		/// cross-thread Enqueue and Dequeue go through this one.
		/// </summary>
		private Queue					m_syncedEventQueue;

		private bool							m_isDisposed;
		private IPrinterEmulatorPrivate			m_printerEngine;
		private PrinterPageCanceledEventHandler	m_pageCanceled;

		private IPrinterJobDataParserPublic		m_printerJobDataParser;
		
		private AutoResetEvent	m_mainPollingSignal;
		private AutoResetEvent	m_threadDoneSignal;

		private Thread			m_thread;
		private bool			m_keepGoing;

		/// <summary>
		/// Creates a new CDataProcessor object for the given printer engine.  Attach a thread of execution
		/// with Start() or the Thread property.
		/// </summary>
		/// <param name="printerEngine">The printer engine that receives the events raised while parsing.</param>
		internal CDataProcessor(IPrinterEmulatorPrivate printerEngine)
		{
			m_printerEngine		= printerEngine;

			m_mainPollingSignal	= new AutoResetEvent(false);

			m_notSyncedEventQueue = new Queue();
			// The wrapper shares storage with the plain queue, so only this reference gives locked
			// access from the event-handler threads.
			m_syncedEventQueue = Queue.Synchronized(m_notSyncedEventQueue);
			m_syncedEventQueue.Clear();
		}

		~CDataProcessor()
		{
			Dispose(false);
		}

		/// <summary>
		///  Attaches the thread of control to the CDataProcessor.
		/// </summary>
		public void Start(Thread thread)
		{
			m_thread  = thread;
		}

		/// <summary>
		/// This thread handles all commands needed to run the printer, driven by the command queue.
		/// </summary>
		public void ThreadStartHandler()
		{
			m_keepGoing = true;

			// Created on the worker thread, so Stop must not run before this handler starts.
			// PrinterJobDataParser must also be set beforehand, since its events are hooked next.
			m_threadDoneSignal = new AutoResetEvent(false);

			// needed events initialization
			// for doing reset
			m_printerJobDataParser.PrinterCardRxStarted +=
				new PrinterCardRxStartedEventHandler(
				m_printerEngine.PrinterJobDataParser_PrinterCardRxStarted);
			m_printerJobDataParser.PrinterPageRxStarted +=
				new PrinterPageRxStartedEventHandler(
				m_printerEngine.PrinterJobDataParser_PrinterPageRxStarted);
			m_printerJobDataParser.PrinterCardRxFinished +=
				new PrinterCardRxFinishedEventHandler(
				m_printerEngine.PrinterJobDataParser_PrinterCardRxFinished);

			MainPollingLoop();

			// DisposeManagedObjects may already have closed and cleared the signal.
			if ( m_threadDoneSignal != null )
			{
				m_threadDoneSignal.Set();
			}
		} // end ThreadStartHandler

		/// <summary>
		/// Stops the thread of execution for this class.
		/// </summary>
		public virtual void Stop()
		{
			// The flag is cleared before the polling signal is set, so the woken loop drains any
			// queued buffers, then sees false and exits.
			m_keepGoing = false;

			// get this thread just in case it is waiting..fire it up.
			m_mainPollingSignal.Set();

			// wait for thread to stop
			do
			{
			}
			while ( !m_threadDoneSignal.WaitOne( new TimeSpan( 0, 0, 0, STOP_TIMEOUT ), false ) );

			// remove synch object
			m_threadDoneSignal.Close();
			// After Stop both signals are null, so ProcessBuffer must not be called again; Dispose
			// skips them through its null checks.
			m_threadDoneSignal = null;

			m_mainPollingSignal.Close();
			m_mainPollingSignal = null;
		} // end Stop

		/// <summary>
		/// Kinds of work posted to the polling thread; each needs a case in MainPollingLoop or it
		/// is dequeued and dropped.
		/// </summary>
		protected enum MainPollingEventsSeenType
		{
			DATA_BUFFER_RXD = 0,
		}

		/// <summary>
		/// Pairs a queued event kind with its payload; for DATA_BUFFER_RXD the payload is a byte
		/// array.
		/// </summary>
		protected class MainPollingEventEncapsulationType
		{
			private MainPollingEventsSeenType	m_eventSeen;
			private object						m_objectMarriedToEvent;

			public MainPollingEventEncapsulationType( MainPollingEventsSeenType	theEvent, object theObject )
			{
				m_eventSeen				= theEvent;
				m_objectMarriedToEvent	= theObject;
			}

			public MainPollingEventsSeenType EventSeen
			{
				get
				{
					return m_eventSeen;
				}
			}

			public object ObjectMarriedToEvent
			{
				get
				{
					return m_objectMarriedToEvent;
				}
			}
		}

		/// <summary>
		/// This is the primary thread loop that handles all events.  It waits for the polling signal, then
		/// works off everything in the event queue.  Clearing m_keepGoing and setting the polling signal
		/// ends the loop.
		/// </summary>
		private void MainPollingLoop()
		{
			// An AutoResetEvent set several times before the wait releases it only once, so each
			// wake must drain the whole queue rather than take one item.
			while( m_keepGoing )
			{
				// wait for the next event to alert us.
				m_mainPollingSignal.WaitOne();

				MainPollingEventEncapsulationType	encapsulation;
				MainPollingEventsSeenType	eventSeen;

				// if something was posted via the classes event handlers deal with those events...
				while( m_syncedEventQueue.Count != 0 )
				{
					// Count and Dequeue are separate locked calls, but only this thread dequeues,
					// so a nonzero count guarantees an item here.
					encapsulation = (MainPollingEventEncapsulationType)m_syncedEventQueue.Dequeue();

					eventSeen = encapsulation.EventSeen;  // cast things to the right kind of object if needed.
					
					switch( eventSeen )
					{
						case MainPollingEventsSeenType.DATA_BUFFER_RXD:
						{
							DataBufferReceivedIncidentHandler( (byte[])encapsulation.ObjectMarriedToEvent );
							break;
						}
					}

					encapsulation = null;

					// Yields the rest of the time slice to other ready threads between buffers.
					Thread.Sleep( 0 ); // yeild self, we deserve little time to execute seeing as this is low priority processing.
				}
			}		
		} // end MainPollingLoop

		/// <summary>
		/// Raised when a page that was sent has been canceled.
		/// </summary>
		event PrinterPageCanceledEventHandler IDataProcessorPrivate.PageCanceled
		{
			add
			{
				m_pageCanceled += value;
			}
			remove
			{
				m_pageCanceled -= value;
			}
		}

		/// <summary>
		/// Fires the CPrinter event.
		/// </summary>
		/// <param name="evPageCanceled">The event the CPrinter may or may not be listening for.</param>
		void IDataProcessorPrivate.FirePageCanceled( PrinterPageCanceledEventArgs evPageCanceled )
		{
			if (m_pageCanceled != null)
			{
				m_pageCanceled(this, evPageCanceled);
			}
		}

		/// <summary>
		/// Event handler for a data buffer sent to the printer; a copy of the buffer is queued for processing.
		/// </summary>
		/// <param name="sender">The object that threw this event.</param>
		/// <param name="dataBufferToPrinterArgs">Holds the data buffer that was received.</param>
		void IDataProcessorPrivate.DataBufferToPrinterEventHandler( object sender, ParallelDataBufferToPrinterEventArgs dataBufferToPrinterArgs )
		{
			// Null arguments are ignored.
			if( dataBufferToPrinterArgs != null )
			{
				// make a copy of the buffer and queue that for the main loop
				byte[]	buffer = new byte[dataBufferToPrinterArgs.Buffer.Length];
				// The copy lets the sender reuse its array once the event returns, since parsing
				// happens later on the polling thread.
				dataBufferToPrinterArgs.Buffer.CopyTo( buffer, 0 );

				(this as IDataProcessorInternal).ProcessBuffer(buffer);
			}
		}

		/// <summary>
		/// Queues a data buffer for parsing in the main polling thread.
		/// </summary>
		/// <param name="buffer">The data buffer to parse.</param>
		void IDataProcessorPrivate.ProcessBuffer(byte[] buffer)
		{
			// put the event in the event queue that will get picked up in the main polling thread.
			m_syncedEventQueue.Enqueue( new MainPollingEventEncapsulationType( MainPollingEventsSeenType.DATA_BUFFER_RXD, buffer ) );
			
			// get polling thread off its arse...its got some workin' to do.  Set overall thread signal.
			m_mainPollingSignal.Set();
		}

		/* ------------------------------------------------------------------------------ */
		/// <summary>
		/// Handles a queued data buffer: parses it and fires the last request found by the parser.
		/// </summary>
		/// <param name="buffer">Binary data that was received.</param>
		private void DataBufferReceivedIncidentHandler( byte[] buffer )
		{
			// LastRequestThisPacket is read only after parsing, so it reflects this buffer.
			m_printerJobDataParser.ParseIncomingDataBuffer( buffer );

			// tell the printer what the last command was...the printer will fire an event then
			m_printerJobDataParser.FireLastRequestFromParser(new LastRequestFromParserEventArgs(m_printerJobDataParser.LastRequestThisPacket));
		} // end DataBufferReceivedIncidentHandler

		/// <summary>
		/// Gets or sets the thread doing the processing.
		/// </summary>
		public Thread Thread
		{
			set
			{
				m_thread = value;
			}

			get
			{
				return m_thread;
			}
		}

		/// <summary>
		/// Gets or sets the job data parser.
		/// </summary>
		public IPrinterJobDataParserPublic PrinterJobDataParser
		{
			set
			{
				m_printerJobDataParser = value;
			}

			get
			{
				return m_printerJobDataParser;
			}
		}

		#region IDisposable Members
		public virtual void Dispose()
		{
			Dispose( true );
			// Cleanup is already done, so the finalizer need not run.
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Called when disposing this object....subclasses will implement more free-space for it though...
		/// </summary>
		/// <param name="disposing">true if we are disposing as opposed to finalizing</param>
		protected virtual void Dispose ( bool disposing )
		{
			// Repeated calls do nothing after the first.
			if ( !m_isDisposed )
			{
				if ( disposing )
				{
					DisposeManagedObjects();
				}
                // Runs on both the dispose and finalizer paths; it touches only the delegate
                // field, no other managed objects.
                DisposeUnmanagedObjects();

				m_isDisposed = true;
			}
		}

		/// <summary>
		/// Releases the event handlers hooked to this object.
		/// </summary>
		protected virtual void DisposeUnmanagedObjects ()
		{
            if (m_pageCanceled != null)
            {
                // The invocation list is a snapshot, so removing handlers inside the loop does not
                // disturb the iteration.
                Delegate[] del = m_pageCanceled.GetInvocationList();   

                foreach (Delegate d in del)
                {
                    try
                    {
                        m_pageCanceled -= (PrinterPageCanceledEventHandler)d;
                    }
                    catch (Exception ex)
                    {
                        PrinterEngineTrace.TraceInfo("CPrintServerBase.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
                    }
                }
                m_pageCanceled = null;
            }
		}

		/// <summary>
		/// Free any managed objects.
		/// </summary>
		protected virtual void DisposeManagedObjects ()
		{
			if ( m_mainPollingSignal != null )
			{
				m_mainPollingSignal.Close();
				m_mainPollingSignal = null;
			}
			if( m_threadDoneSignal != null )
			{
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}

			if ( m_syncedEventQueue != null )
			{
				m_syncedEventQueue = null;
			}

			if ( m_notSyncedEventQueue != null )
			{
				m_notSyncedEventQueue = null;
			}
		}
		#endregion

	}
}
