/*
 * Feeds print cards to a page queue one card at a time, driven by a single polling thread. AddCard
 * and the printer engine's page-printed event only enqueue an event object into a synchronized
 * queue and wake the loop, so all card state is changed on the thread running ThreadStartHandler.
 * The loop moves arrived cards into a waiting queue and marks pages and cards finished as pages
 * print. When no card is active or the active one has finished, it hands the next card's sides to
 * the page queue. ThreadStop clears the run flag, wakes the loop and blocks until
 * ThreadStartHandler signals that the loop has exited.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// Implementation of ICardQueueInternal interface
    /// </summary>
    class CCardQueue : ICardQueueInternal
    {
        /// <summary>
        /// Engine whose page-printed event feeds this queue and whose CardCount is incremented for
        /// each card started.
        /// </summary>
        private IPrinterEmulatorInternal m_printerEngine;
        /// <summary>
        /// Receives the sides of the card being printed, in print order.
        /// </summary>
        private IPageQueueInternal m_pageQueue;
        /// <summary>
        /// Card whose pages were last handed to the page queue; null until the first card starts,
        /// then replaced rather than cleared when the next one starts.
        /// </summary>
        private IParallelPrinterCardPublic m_activePrintingCard;

        /// <summary>
        /// Each not-synced queue is the backing store of its synchronized wrapper, and only the
        /// wrappers are used. The event queue holds pending MainPollingEventEncapsulationType
        /// items; the card queue holds received cards waiting to print.
        /// </summary>
        private Queue m_notSyncedEventQueue, m_syncedEventQueue, m_notSyncedCardQueue, m_syncedCardQueue;

        /// <summary>
        /// Set whenever a card enters the waiting queue; closed when the polling loop exits.
        /// </summary>
        private AutoResetEvent m_cardInQueueSignal;

        /// <summary>
        /// Cleared by ThreadStop to end the polling loop after its current drain.
        /// </summary>
        private bool m_keepGoing = false;

        // Define main polling loop event types
        protected class MainPollingEventEncapsulationType
        {
            /// <summary>
            /// Pairs an event kind with its payload, a card for card events and a page for
            /// PAGE_PRINTED, which the loop casts back according to EventSeen.
            /// </summary>
            MainPollingEventsSeenType m_eventSeen;
            object m_objectMarriedToEvent;

            public MainPollingEventEncapsulationType(MainPollingEventsSeenType theEvent, object theObject)
            {
                m_eventSeen = theEvent;
                m_objectMarriedToEvent = theObject;
            }
            public MainPollingEventsSeenType EventSeen
            {
                get { return m_eventSeen; }
            }
            public object ObjectMarriedToEvent
            {
                get { return m_objectMarriedToEvent; }
            }
        };
        /// <summary>
        /// Only CARD_STARTED_RXING, CARD_ENDED_RXING and PAGE_PRINTED have cases in the loop; other
        /// values are dequeued and ignored.
        /// </summary>
        protected enum MainPollingEventsSeenType
        {
            DOCUMENT_STARTED_RXING = 0,
            CARD_STARTED_RXING = 1,
            PAGE_STARTED_RXING = 2,
            PAGE_ENDED_RXING = 3,
            CARD_ENDED_RXING = 4,
            DOCUMENT_ENDED_RXING = 5,
            PAGE_PRINTED = 6
        };

        /// <summary>
        /// Constructor
        /// </summary>
        public CCardQueue(IPrinterEmulatorInternal printerEngine, IPageQueueInternal pageQueue)
        {
            m_notSyncedEventQueue = new Queue();
            // The wrapper locks around each call on the shared backing queue, so AddCard and the
            // page event handler can enqueue from other threads while the polling thread dequeues.
            m_syncedEventQueue = Queue.Synchronized(m_notSyncedEventQueue);
            m_syncedEventQueue.Clear();

            m_notSyncedCardQueue = new Queue();
            m_syncedCardQueue = Queue.Synchronized(m_notSyncedCardQueue);
            m_syncedCardQueue.Clear();

            m_printerEngine = printerEngine;
            m_pageQueue = pageQueue;

            // Starts unsignalled, so the loop blocks until the first event or ThreadStop; several
            // Sets before a wait collapse into one wake-up, which is why the loop drains the whole
            // event queue each time.
            m_mainPollingSignal = new AutoResetEvent(false);
            m_threadDoneSignal = new AutoResetEvent(false);

            m_cardInQueueSignal = new AutoResetEvent(false);
        }

        public void Start()
        {
        }

        public void ThreadStartHandler()
        {
            m_keepGoing = true;

            // Subscribed on the polling thread before the loop starts, so page completions arrive
            // as PAGE_PRINTED events.
            m_printerEngine.ParallelPrinterPagePrinted += new ParallelPrinterPagePrintedEventHandler(
               PrinterPageCompleteEventHandler);
            // Returns only after ThreadStop clears m_keepGoing and wakes the loop.
            MainPollingLoop();
            m_cardInQueueSignal.Close();
            m_cardInQueueSignal = null;

            // ThreadStop waits on this signal; the null check covers disposal having already
            // closed it.
            if (m_threadDoneSignal != null)
            {
                m_threadDoneSignal.Set();
            }
        }

        /// <summary>
        /// Method thate stops the main polling loop
        /// </summary>
        public virtual void ThreadStop()
        {
            // The flag must be cleared before the wake-up, or the loop could wait again and never
            // return.
            m_keepGoing = false;
            m_mainPollingSignal.Set();
            // Requires ThreadStartHandler to be running on another thread, since only it sets this
            // event.
            m_threadDoneSignal.WaitOne();
            m_threadDoneSignal.Close();
            m_threadDoneSignal = null;

        }

        /// <summary>
        /// Handler for a card started receiving event.
        /// </summary>
        private void CardStartedRxIncidentHandler(IParallelPrinterCardPublic card)
        {
        } // End of function CardStartedRxIncidentHandler

        /// <summary>
        /// Handler for a page finished output event.
        /// </summary>
        private void PagePrintedIncidentHandler(IParallelPrinterPagePublic thePage)
        {
            // Requires an active card, which is dereferenced without a null check. The card counts
            // as finished unless it has both sides and one is still unfinished. Example: a
            // two-sided card prints its front first, so front is done and back is not, and
            // thisCardIsDone becomes false; when the back's event arrives both are done and the
            // card is marked finished.
            bool thisCardIsDone = true;

            // The checks below read the flags on the active card's sides, so this affects them
            // only when thePage is one of those sides.
            thePage.FinishedPrinting = true;

            if ((m_activePrintingCard.FrontSide != null) && (m_activePrintingCard.BackSide != null))
            {
                if ((m_activePrintingCard.FrontSide.FinishedPrinting == true) && (m_activePrintingCard.BackSide.FinishedPrinting == true))
                {
                    m_activePrintingCard.FinishedPrinting = true;
                }
                else
                {
                    thisCardIsDone = false;
                }
            }
            else if (m_activePrintingCard.FrontSide != null)
            {
                if (m_activePrintingCard.FrontSide.FinishedPrinting == true)
                {
                    m_activePrintingCard.FinishedPrinting = true;
                }
            }
            else if (m_activePrintingCard.BackSide != null)
            {
                if (m_activePrintingCard.BackSide.FinishedPrinting == true)
                {
                    m_activePrintingCard.FinishedPrinting = true;
                }
            }

            if (thisCardIsDone == true)
            {
                m_activePrintingCard.FinishedPrinting = true;
            }
        } // End of function PagePrintedIncidentHandler

        /// <summary>
        /// Runs on the polling thread for each card passed to AddCard; null cards are dropped.
        /// </summary>
        private void CardFinishedRxIncidentHandler(IParallelPrinterCardPublic card)
        {
            if (card != null)
            {
                m_syncedCardQueue.Enqueue(card);
                m_cardInQueueSignal.Set();
            }


        } // End of function CardFinishedRxIncidentHandler

        /// <summary>
        /// Callers check the card queue is non-empty first, as Dequeue on an empty Queue throws.
        /// CardCount is incremented even during shutdown, but pages are queued only while
        /// m_keepGoing is true.
        /// </summary>
        private void StartPrintingNextCard()
        {
            m_activePrintingCard = (IParallelPrinterCardPublic)m_syncedCardQueue.Dequeue();
            m_printerEngine.CardCount++;

            if (m_keepGoing == true)
            {
                // BackSideFirst decides which side the page queue receives first; a missing side
                // is skipped, so a one-sided card adds one page.
                if (m_activePrintingCard.BackSideFirst == true)
                {
                    if (m_activePrintingCard.BackSide != null)
                    {
                        this.m_pageQueue.AddPage(m_activePrintingCard.BackSide);
                    }
                    if (m_activePrintingCard.FrontSide != null)
                    {
                        this.m_pageQueue.AddPage(m_activePrintingCard.FrontSide);
                    }
                }
                else
                {
                    if (m_activePrintingCard.FrontSide != null)
                    {
                        this.m_pageQueue.AddPage(m_activePrintingCard.FrontSide);
                    }
                    if (m_activePrintingCard.BackSide != null)
                    {
                        this.m_pageQueue.AddPage(m_activePrintingCard.BackSide);
                    }
                }
            }
        }

        /// <summary>
        /// m_mainPollingSignal wakes the loop for each queued event and for ThreadStop;
        /// m_threadDoneSignal tells ThreadStop the loop has exited.
        /// </summary>
        private AutoResetEvent m_mainPollingSignal;
        private AutoResetEvent m_threadDoneSignal;

        // Define main polling loop
        private void MainPollingLoop()
        {
            // m_keepGoing is checked only after a full drain, so events already queued when
            // ThreadStop signals are still processed.
            while (m_keepGoing == true)
            {
                m_mainPollingSignal.WaitOne();

                while (this.m_syncedEventQueue.Count != 0)
                {
                    MainPollingEventEncapsulationType e = (MainPollingEventEncapsulationType)m_syncedEventQueue.Dequeue();
                    switch (e.EventSeen)
                    {
                        case MainPollingEventsSeenType.CARD_STARTED_RXING:
                            CardStartedRxIncidentHandler((IParallelPrinterCardPublic)e.ObjectMarriedToEvent);
                            break;
                        case MainPollingEventsSeenType.CARD_ENDED_RXING:
                            CardFinishedRxIncidentHandler((IParallelPrinterCardPublic)e.ObjectMarriedToEvent);
                            break;
                        case MainPollingEventsSeenType.PAGE_PRINTED:
                            PagePrintedIncidentHandler((IParallelPrinterPagePublic)e.ObjectMarriedToEvent);
                            break;
                        default:
                            break;
                    }
                    e = null;

                    // Checked after every event: a newly arrived card starts at once when nothing
                    // is active, and the next card starts on the same event that finishes the
                    // current one.
                    if (m_activePrintingCard != null)
                    {
                        if ((m_activePrintingCard.FinishedPrinting == true) && (m_syncedCardQueue.Count != 0))
                        {
                            StartPrintingNextCard();
                        }
                    }
                    else
                    {
                        if (m_syncedCardQueue.Count != 0)
                        {
                            StartPrintingNextCard();
                        }
                    }
                    // Makes sure we don't starve the CPU.
                    Thread.Sleep(0);
                }
            }
        }

        #region ICardQueuePublic Members

        /// <summary>
        /// ICardQueuePublic implementation.
        /// </summary>
        public void AddCard(IParallelPrinterCardPublic card)
        {
            // Queued as CARD_ENDED_RXING, so the card joins the waiting queue only when the
            // polling thread processes it; this call does not wait for printing.
            this.m_syncedEventQueue.Enqueue(new MainPollingEventEncapsulationType(MainPollingEventsSeenType.CARD_ENDED_RXING, card));
            this.m_mainPollingSignal.Set();
        }

        #endregion

        #region ICardQueueInternal Members

        /// <summary>
        /// Runs on whatever thread the engine raises the event on; it only queues the page and
        /// wakes the loop.
        /// </summary>
        public void PrinterPageCompleteEventHandler(Object sender, ParallelPrinterPagePrintedEventArgs evJobCompleteEvent)
        {
            this.m_syncedEventQueue.Enqueue(new MainPollingEventEncapsulationType(
                MainPollingEventsSeenType.PAGE_PRINTED, evJobCompleteEvent.PrinterPage));
            this.m_mainPollingSignal.Set();
        }

        public int NumberWaiting
        {
            get
            {
                // Counts cards in the waiting queue; cards still in the event queue are not
                // included.
                return m_syncedCardQueue.Count;
            }
        }

        public int NumberWorking
        {
            get
            {
                // Stays 1 once any card has started, even after it finished printing, because the
                // field is replaced by the next card rather than cleared.
                if (m_activePrintingCard != null)
                {
                    return 1;
                }
                return 0;
            }
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Flag protection for multiple disposals
        /// </summary>
        private bool is_disposed = false;

        /// <summary>
        /// Disposal Finalizer
        /// </summary>
        ~CCardQueue()
        {
            // Passes false so only DisposeUnmanagedObjects runs.
            Dispose(false);
        } // end CCardQueue Destructor

        /// <summary>
        /// Dispose method for resource cleanup
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        } // end Dispose

        /// <summary>
        /// Dispose method for resource cleanup (helper)
        /// </summary>
        public void Dispose(bool disposing)
        {
            // is_disposed makes repeat calls do nothing.
            if (!is_disposed)
            {
                // The resources are not disposed
                if (disposing)
                {
                    // disposing a live object.
                    DisposeManagedObjects();
                }

                // Free this object's unmanaged resources
                DisposeUnmanagedObjects();

                // resources are now disposed
                is_disposed = true;
            }
        } // end Dispose

        // Override this method if you have any (virtual) unmanaged objects to dispose.
        public virtual void DisposeUnmanagedObjects()
        {
        }

        // Override this method if you have any (virtual) managed objects to dispose.
        public virtual void DisposeManagedObjects()
        {
            // Clear card-queue event signal
            if (m_cardInQueueSignal != null)
            {
                // Either signal may already have been closed and nulled by ThreadStartHandler or
                // ThreadStop, hence the null checks.
                m_cardInQueueSignal.Close();
                m_cardInQueueSignal = null;
            }
            // Clear card-queue polling event signal
            if (m_threadDoneSignal != null)
            {
                m_threadDoneSignal.Close();
                m_threadDoneSignal = null;
            }
        }
        #endregion

    } // End of CCardQueue class
}
