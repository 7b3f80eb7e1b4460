/*
 * Serves print sessions one at a time on a dedicated thread. AddSession queues a session, numbers
 * its position and wakes the thread. MainPollingLoop takes sessions in arrival order and makes
 * each one the print server's active session. It wires the session's command and data connections
 * to the server and the communication pipe, then waits for the data path to disconnect. It then
 * unwires them, raises the job-complete event with the session's buffers, walks the session
 * through closing and its result status, and waits for the command path to close. Stop clears the
 * run flag, wakes the thread and waits for it to finish.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
	internal interface ISessionQueuePrivate : IDisposable
	{
		void AddSession(IPrintServerSessionInternal session);
		void ThreadStartHandler();
		void Start(Thread thread);
		void Stop();
	}

	/// <summary>
	/// CSessionQueue is used to process Sessions in a queued manner.
	/// </summary>
	internal class CSessionQueue : ISessionQueueInternal, ISessionQueuePublic, ISessionQueuePrivate, IDisposable
	{
		private bool				m_isDisposed = false;
		/// <summary>
		/// The session being printed; null between jobs.
		/// </summary>
		private IPrintServerSessionPrivate		m_activeSession;
		private IPrintServerPrivate		m_printServer;
		private bool				m_keepGoing = false;
		private Thread				m_thread = null;

		private Queue				m_notSyncedClientQueue = null;
		private Queue				m_syncedClientQueue    = null;
		/// <summary>
		/// Created in ThreadStartHandler, so AddSession and Stop need that to have run first.
		/// </summary>
		private AutoResetEvent      m_clientInQueueSignal = null;
		private AutoResetEvent      m_threadDoneSignal;

		public CSessionQueue( IPrintServerInternal printServer)
		{
			m_notSyncedClientQueue = new Queue();
			m_syncedClientQueue	=  Queue.Synchronized(m_notSyncedClientQueue);
			m_syncedClientQueue.Clear();
			m_printServer = printServer;
		}
		/// <summary>
		/// Called when the command connection sees an LPD command so that the queue can service it
		/// </summary>
		/// <param name="session"></param>
		public void AddSession(IPrintServerSessionInternal session)
		{
			// A null session is ignored.
			if (session != null)
			{
				m_syncedClientQueue.Enqueue(session);
				// Position is the count after enqueueing, so with two sessions waiting the new one
				// gets 3; MainPollingLoop renumbers the waiting sessions each time one becomes
				// active.
				session.QueuePosition = (ushort) m_syncedClientQueue.Count;
				session.SessionStatus = PrintServerSessionStatusType.queued;
				// Several adds before the thread wakes collapse into one wake-up, and the inner
				// loop then drains every queued session.
				m_clientInQueueSignal.Set();
			}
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
		/// Thread start handler
		/// </summary>
		public void ThreadStartHandler()
		{
			// The events exist before m_keepGoing is set and the loop begins.
			m_threadDoneSignal = new AutoResetEvent(false);
			m_clientInQueueSignal = new AutoResetEvent(false);
			m_keepGoing = true;
			MainPollingLoop();
			if (m_threadDoneSignal != null) m_threadDoneSignal.Set();
		}
		/// <summary>
		/// This causes a semphore to be triggered in the main gather loop to abort it.
		/// </summary>
		public void Stop()
		{
			// Just signal our blocking loop to not continue polling
			m_keepGoing = false;
			// Wakes the thread if it is waiting for a session. Once the flag is cleared, the
			// data-path wait ends within a second, but the closing, result and command-disconnect
			// waits can add up to 10 + 10 + 30 = 50 seconds.
			m_clientInQueueSignal.Set();		// tell our wait method to continue
			m_threadDoneSignal.WaitOne();		// our polling thread signals when its ok to destroy this object.
			m_threadDoneSignal.Close();
			m_threadDoneSignal = null;
			m_clientInQueueSignal.Close();
			m_clientInQueueSignal = null;
			// Now clean up the queues
			m_notSyncedClientQueue = null;
			m_syncedClientQueue    = null;
		}
		/// <summary>
		/// Runs the queued sessions one at a time: each one's data path feeds the pipe until it disconnects.
		/// </summary>
		private void MainPollingLoop()
		{
			while (m_keepGoing)
			{
				m_clientInQueueSignal.WaitOne();
				// Rechecks m_keepGoing so Stop ends the drain between sessions.
				while (m_keepGoing && m_syncedClientQueue.Count != 0)
				{
					m_activeSession = (IPrintServerSessionPrivate) m_syncedClientQueue.Dequeue();
					m_printServer.ActiveSession = (IPrintServerSessionInternal) m_activeSession;
					m_activeSession.QueuePosition = 0;
					// Enumerating a synchronized queue is not thread-safe by itself, so SyncRoot
					// is locked against AddSession. The sessions still waiting are renumbered from
					// 1, so three waiting sessions get 1, 2 and 3.
					lock (m_syncedClientQueue.SyncRoot)
					{
						ushort position = 0;
						foreach (IPrintServerSessionPrivate waitingSession in m_syncedClientQueue)
						{
							waitingSession.QueuePosition = ++position;
						}
					}

					IDataConnectionInternal dataConnection = m_activeSession.DataConnection;
					if (m_activeSession.CommandConnection != null)
					{
						// Status changes reach the command connection only while this session is
						// active; WaitForCommandDisconnect removes the handler.
						m_activeSession.PrintServerSessionStatusChanged +=new PrintServerSessionStatusChangedEventHandler(m_activeSession.CommandConnection.PrintServerSessionStatusChangedEventHandler);
					}
					m_printServer.DataPacketFromPortMonitor +=new DataPacketFromPortMonitorEventHandler(m_activeSession.DataPacketReceivedEventHandler);
					((IServerPipeDataPipeSide) m_printServer.CommunicationPipe).DataBufferToPrintServer +=new DataBufferToPrintServerEventHandler(dataConnection.DataPacketToPrintServerEventHandler);
					dataConnection.Disconnected +=new DataPathDisconnectedEventHandler(this.DataPathDisconnectedEventHandler);
					dataConnection.PacketRxd +=new DataBufferFromPrintServerEventHandler(m_printServer.CommunicationPipe.DataBufferFromPrintServerEventHandler);

					// Set one after the other so subscribers see both transitions.
					m_activeSession.SessionStatus = PrintServerSessionStatusType.opening;
					m_activeSession.SessionStatus = PrintServerSessionStatusType.printing;

					// The job has been sent when the client closes the data path
					while (m_keepGoing && !m_activeSession.DataPathDisconnectedSignal.WaitOne(1000, false))
					{
					}

					// Removing with a new delegate works because delegate equality compares the
					// target and the method.
					dataConnection.PacketRxd -=new DataBufferFromPrintServerEventHandler(m_printServer.CommunicationPipe.DataBufferFromPrintServerEventHandler);
					m_printServer.DataPacketFromPortMonitor -=new DataPacketFromPortMonitorEventHandler(m_activeSession.DataPacketReceivedEventHandler);
					// Raised after the data handlers are unhooked, so no further packets reach the
					// buffers passed here.
					m_printServer.FirePrintServerJobComplete(new PrintServerJobCompleteEventArgs(m_activeSession.Buffers));

					UpdateSessionToClosing();
					UpdateSessionResult();
					WaitForCommandDisconnect();
					m_printServer.ActiveSession = null;
					m_activeSession = null;
				}
			}
		}
		/// <summary>
		/// The signal is reset before the status change, so the wait ends only on a signal raised
		/// afterwards, or after 10 seconds.
		/// </summary>
		private void UpdateSessionToClosing()
		{
			if (m_activeSession.CommandConnection != null)
			{
				m_activeSession.CommandConnection.LpqTransmitedSignal.Reset();
				m_activeSession.SessionStatus = PrintServerSessionStatusType.closing;
				m_activeSession.CommandConnection.LpqTransmitedSignal.WaitOne(10000,false);
			}
		}
		private void UpdateSessionResult()
		{
			if (m_activeSession.CommandConnection != null)
			{
				m_activeSession.CommandConnection.LpqTransmitedSignal.Reset();
				// The reported result depends on WasCanceled: jobcanceled or jobsent.
				if (m_activeSession.WasCanceled)
				{
					m_activeSession.SessionStatus = PrintServerSessionStatusType.jobcanceled;
				}
				else
				{
					m_activeSession.SessionStatus = PrintServerSessionStatusType.jobsent;
				}
				m_activeSession.CommandConnection.LpqTransmitedSignal.WaitOne(10000,false);
			}
		}
		/// <summary>
		/// Unhooks the status handler, then waits up to 30 seconds for the command path to close.
		/// It returns false on timeout and true when there is no command connection.
		/// </summary>
		private bool  WaitForCommandDisconnect()
		{
			bool theResult;
			if (m_activeSession.CommandConnection != null)
			{
				m_activeSession.PrintServerSessionStatusChanged -=new PrintServerSessionStatusChangedEventHandler(m_activeSession.CommandConnection.PrintServerSessionStatusChangedEventHandler);

				theResult = m_activeSession.CommandPathDisconnectedSignal.WaitOne(30000,false);
			}
			else
			{
				theResult = true;
			}
			return theResult;
		}
		/// <summary>
		/// event handler for disconnected event for the data connection.
		/// </summary>
		public void DataPathDisconnectedEventHandler(object sender, DataPathDisconnectedEventArgs evDataPathDisconnected)
		{
			PrintServerTrace.TraceInfo("PrintServer.Session.DataPathDisconnectedEventHandler: Data Path Disconnected ");
			((IServerPipeDataPipeSide) m_printServer.CommunicationPipe).DataBufferToPrintServer -=new DataBufferToPrintServerEventHandler(evDataPathDisconnected.ThisDataConnection.DataPacketToPrintServerEventHandler);
			evDataPathDisconnected.ThisDataConnection.Disconnected -=new DataPathDisconnectedEventHandler(this.DataPathDisconnectedEventHandler);
		}
		~CSessionQueue()
		{
			// Passes false so only DisposeUnmanagedObjects runs during finalization.
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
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
		
		/// <summary>
		/// Closes the two events if Stop has not already closed them.
		/// </summary>
		private void DisposeUnmanagedObjects()
		{
			if (m_clientInQueueSignal != null)
			{
				m_clientInQueueSignal.Close();
				m_clientInQueueSignal = null;
			}
			if (m_threadDoneSignal != null)
			{
				m_threadDoneSignal.Close();
				m_threadDoneSignal = null;
			}
		}
		private void DisposeManagedObjects()
		{
			if (m_syncedClientQueue != null)
			{
				m_syncedClientQueue = null;
			}
			if (m_notSyncedClientQueue != null)
			{
				m_notSyncedClientQueue = null;
			}
		}
	}
}
