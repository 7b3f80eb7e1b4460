#region magic_numbers
#pragma warning disable 1591
#endregion

using System;
using System.Collections;
using System.Threading;

using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
   /// <summary>
   /// The base class carries out some standard simulation issues.
   /// </summary>
   public class BasePrinterEmulator : IPrinterEmulatorInternal,
                                      IPrinterEmulatorPublic,
                                      IPrinterEmulatorPrivate
   {

       #region fields



      protected string[] m_lcdDisplay = new string[4];

      /// <summary>
      /// the default amount of memory = 2.3 MB
      /// </summary>
      protected static int DEFAULT_MEMORY_REMAINING = 2300000;

      private static string[] m_ribbonList = new string[] { "None" };
      private static string[] m_filmList = new string[] { "None" };
      private static string[] m_lamList = new string[] { "None" };

      #region delegates
      /// <summary>
      /// The event handler for a printer status change event
      /// </summary>
      public delegate void PrinterErrorStatusChangedEventHandler(object sender, PrinterErrorStatusChangedEventArgs e);


      #endregion

      /// <summary>
      /// The event args that accompanies a printer status change
      /// </summary>
      public class PrinterErrorStatusChangedEventArgs : EventArgs
      {
         private GenericPrinterErrorStatusEnum m_status;
         internal PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum theStatus)
         {
            m_status = theStatus;
         }
         /// <summary>
         /// The status of the printer
         /// </summary>
         internal GenericPrinterErrorStatusEnum PrinterStatus
         {
            get { return m_status; }
         }
      }

      #region internal_constants
      internal const int STOP_TIMEOUT = 5;
#pragma warning restore 1591
      #endregion

      #region internal_enums
      enum MainPollingEventsSeenType
      {

         COMMAND_CHANNEL_RXD = 0,    // data arrived on the serial port
         DATA_CHANNEL_RXD = 1,       // print data arrived on the raw data port
         PAGE_STARTED_RECEIVING,     // parallel port receiving has started
         PAGE_FINISHED_RECEIVING,    // parallel port receiving stopped 
         PAGE_FINISHED_EJECTING,     // printed page has been ejected
         PAGE_CANCELED_BY_DATA,      // bad data stopped parallel port receiving stopped
         RESPONSE_FROM_PARSER,       // job datainput buffer parser completed its job
         STATUS_CHANGED              // change in error status or progress

      }
      #endregion

      #region internal_classes
      class MainPollingEventEncapsulationType
      {
         MainPollingEventsSeenType m_eventSeen;
         Object m_objectMarriedToEvent;

         /// <summary>
         /// ctor
         /// </summary>
         /// <param name="theEvent">the event in use</param>
         /// <param name="theObject">the object that came with the notification</param>
         public MainPollingEventEncapsulationType(MainPollingEventsSeenType theEvent, Object theObject)
         {
           m_eventSeen = theEvent;
           m_objectMarriedToEvent = theObject;
         }
         /// <summary>
         /// the event that has been seen
         /// </summary>
         public MainPollingEventsSeenType EventSeen { get { return m_eventSeen; } }
         /// <summary>
         /// the object attached to the event
         /// </summary>
         public Object ObjectMarriedToEvent { get { return m_objectMarriedToEvent; } }
      }

      #endregion

      #region interfaces
      internal interface ICommandProcessorPrivate : IDisposable
      {
         /// <summary>
         /// The thread that the command processor is using
         /// </summary>
         Thread Thread { get; set; }

         /// <summary>
         /// a reference to the printed page queue
         /// </summary>
         IPageQueueInternal PagePrintingQueue { get; set; }
       
 
         /// <summary>
         /// This method implements the command channel state machine
         /// </summary>
         void ThreadStartHandler();

         /// <summary>
         /// This method starts the thread
         /// </summary>
         void Start(Thread thread);

         /// <summary>
         /// This method stops the thread
         /// </summary>
         void Stop();
       
      }

      #endregion

      private bool m_isDisposed;
     
      /// <summary>
      /// the thread that we are sitting in.
      /// </summary>
      private Thread m_thread;

      // Command channel attributes
      internal PrinterResponseRequest m_lastRequestThisPacket;
      internal PrinterResponseRequest m_savedLastRequestThisPacket;

      #region painful_flags
      // Constructed by main thread upon receipt of Configure printer serial packet
      private PrinterMutualConfig m_printerInfo;
      internal IPrinterInfoSourceInternal m_printerInfoSource;
      private AutoResetEvent m_errorStatusAvailableSignal;
      private GenericPrinterErrorStatusEnum m_errorStatus;             // Printer error
      private UInt32 m_cardCount;
      private bool m_busyFlag;
      private bool m_endJobSeen;
      private bool m_keepGoing;                        // T==> keep processing printing commands
      private bool m_examineData;
      private bool m_savePagesToJpg;              // bmp <-> jpg
      private bool m_lookJobHeader;
      private int m_panelPrintTime;              // milliseconds  to print
      private int m_secondsToFeed;               // film feed seconds                             
      private int m_secondsToTransfer;           // ribbon transfer seconds                             
      private int m_pageTimeout;                 // timeout waiting for end of page signal
      private bool m_goingThroughPrintQueue;          // Dock_chan.c: print_queue_held_flag
      private bool m_exceptionFeed;                   // Frame rxd exception feeds
      #endregion

      // Data channel assets
      private string m_threadName;
      private CardSideType m_cardSide;                // to Rx or from printer
      internal IParallelPrinterPagePublic m_activeRxingPage;
      private int m_printerNumber;                    // number of this printer          
      private int m_memoryRemaining;                  // bytes left after data Rxing   

      // Card Queue assets
      internal ICardQueueInternal m_cardQueue;           // The card printing queue
      private Thread m_cardQueueThread;               // The threaded card queue
      
      // Printer stuff
      private bool m_threadsStarted;                  // to ensure threads are started and then stopped at appropriate times
      internal IDataProcessorInternal m_dataProcessor;      // Data processor thread references, Deals with page ready to print etc
      private Thread m_dataProcessorThread;           // The threaded data processor

      // Page queue
      internal IPageQueueInternal m_pagePrintingQueue;   // The printed page queue
      private Thread m_pagePrintingQueueThread;       // The threaded page queue


      // Delegates and events
      private AutoResetEvent m_mainPollingSignal;     // Quit read loop         
      private AutoResetEvent m_threadDoneSignal;      // stop pump signaller
      public event PrinterErrorStatusChangedEventHandler PrinterErrorStatusChanged;
      private AutoResetEvent m_cardCountAvailableSignal;     // property access around emulator internals
      private AutoResetEvent m_memoryRemainingAvailableSignal;
      private Queue m_notSyncedEventQueue;
      private Queue m_syncedEventQueue;
      private CommandBufferFromPrinterEventHandler m_commandBufferFromPrinter;
      private ParallelDataBufferFromPrinterEventHandler m_dataBufferFromPrinter;
      private ParallelPrinterPagePrintedEventHandler m_parallelPrinterPagePrinted;

      #endregion

      /// <summary>
      /// Fires the printer error status changed event
      /// </summary>
      /// <param name="e">the new status</param>
      public void FirePrinterErrorStatusChanged(PrinterErrorStatusChangedEventArgs e)
      {
         if (null != PrinterErrorStatusChanged)
         {
            PrinterErrorStatusChanged(this, e);
         }
      }

      #region ctor
      /// <summary>
      /// ctor
      /// </summary>
      /// <param name="printerInfoSource"> the object passed down so it can be asked for information.</param>
      public BasePrinterEmulator(IPrinterInfoSourcePublic printerInfoSource)
      {
         PrinterEngineTrace.TraceInfo("PrinterEngineBase.Constructor: printer info source provided");
         this.m_printerInfoSource = (IPrinterInfoSourceInternal)printerInfoSource;
         ConstructorCommon(0);

      }

      /// <summary>
      /// ctor
      /// </summary>
      /// <param name="printerInfoSource"> the object passed down so it can be asked for information.</param>
      /// <param name="printerNumber">the printer number</param>
      public BasePrinterEmulator(IPrinterInfoSourcePublic printerInfoSource, int printerNumber)
      {

         PrinterEngineTrace.TraceInfo("PrinterEngineBase.Constructor: printer info source provided");

         this.m_printerInfoSource = (IPrinterInfoSourceInternal)printerInfoSource;
         ConstructorCommon(printerNumber);

      }


      void ConstructorCommon(int printerNumber)
      {
         PrinterEngineTrace.TraceInfo("PrinterEngineBase.ConstructorCommon: processing");
         m_printerNumber = printerNumber;
     
         m_errorStatusAvailableSignal = new AutoResetEvent(true);
         m_cardCountAvailableSignal = new AutoResetEvent(true);
         m_memoryRemainingAvailableSignal = new AutoResetEvent(true);

         ErrorStatus = GenericPrinterErrorStatusEnum.eSTATUS_READY;
         m_cardCount = 85;                          // one full mag's worth of cards
         m_busyFlag = false;

         m_printerInfo = m_printerInfoSource.CurrentPrinterStatus;

         // setup the sync to async queue
         m_mainPollingSignal = new AutoResetEvent(false);
         m_notSyncedEventQueue = new Queue();
         m_syncedEventQueue = Queue.Synchronized(m_notSyncedEventQueue);
         m_syncedEventQueue.Clear(); // just to be nice

         // create the various queues
         m_dataProcessor = new CDataProcessor(this);
         m_pagePrintingQueue = new CPageQueue(this);
         // setup an incident handler
         PrinterErrorStatusChanged += new PrinterErrorStatusChangedEventHandler(BasePrinterEmulator_PrinterErrorStatusChanged);
         
         m_cardQueue = new CCardQueue(this, m_pagePrintingQueue);
         
      }

      void BasePrinterEmulator_PrinterErrorStatusChanged(object sender, PrinterErrorStatusChangedEventArgs e)
      {
         MainPollingEventEncapsulationType et = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.STATUS_CHANGED, e);

         m_syncedEventQueue.Enqueue(et);             // Queue the raw page Rxed event
         m_mainPollingSignal.Set();
      }

      // handles incident from the above event
      void PrinterErrorStatusChangedIncidentHandler(PrinterErrorStatusChangedEventArgs e)
      {
         ErrorStatus = e.PrinterStatus;
      }

      #endregion

      void IPrinterEmulatorPrivate.CreateCurrentPage()
      {
         m_activeRxingPage = new CParallelPrinterPage();
         m_activeRxingPage.SideNumber = CardSideType.FrontSide;
         PrinterEngineTrace.TraceInfo("CUtopiaPrinterEngine.CreateCurrentPage: New Page started");
      }




      #region Thread_level

      /// <summary>
      /// This method starts the thread  (IPrinterEmulatorPublic)
      /// </summary>
      void IPrinterEmulatorPublic.Start(Thread thread)
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.Start: Starting Printer Engine Threads");
         m_thread = thread;
         if (false == m_threadsStarted )
         {
            CreateThreads();
            StartThreads();
            m_threadsStarted = true;
         }
      }

      void IPrinterEmulatorPublic.ThreadStartHandler()
      {

         m_threadDoneSignal = new AutoResetEvent(false);
         m_keepGoing = true;
         MainPollingLoop();
         if (null != m_threadDoneSignal)
         {
             m_threadDoneSignal.Set();
         }
      }

      void CreateThreads()
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.CreateThreads: Creating Data Processor");
         m_dataProcessorThread = new Thread(m_dataProcessor.ThreadStartHandler);
         m_dataProcessorThread.Name = "DataProcessor_" + this.m_printerNumber.ToString();
         m_dataProcessorThread.IsBackground = true;

       
         m_pagePrintingQueueThread = new Thread(m_pagePrintingQueue.ThreadStartHandler);
         m_pagePrintingQueueThread.Name = "PagePrintingQueue_" + this.m_printerNumber.ToString();
         m_pagePrintingQueueThread.IsBackground = true;

         m_cardQueueThread = new Thread(m_cardQueue.ThreadStartHandler);
         m_cardQueueThread.Name     = "CardQueue_"     + this.m_printerNumber.ToString();
         m_cardQueueThread.IsBackground = true;
 }

      // start the threads underneath the printer
      void StartThreads()
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.StartThreads: Starting Data Processor Thread");
         m_dataProcessor.Start(m_dataProcessorThread);
         m_dataProcessorThread.Start();
       

         m_pagePrintingQueue.Start();   // dont call start for this thread.
         m_pagePrintingQueueThread.Start();


         m_cardQueue.Start();
         m_cardQueueThread.Start();
      }

      /// <summary>
      /// This methods stops the thread.         (IPrinterEmulatorPublic)
      /// </summary>
      void IPrinterEmulatorPublic.Stop()
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.Stop: Stoping Printer Engine Threads");
         if (true == m_threadsStarted)
         {
            StopThreads();
            EliminateThreads();              // better way of stopping 
            m_threadsStarted = false;
         }

         m_keepGoing = false;
         m_mainPollingSignal.Set();
         m_threadDoneSignal.WaitOne();
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.WaitForThreadToStop: MainPollingLoop stopped");
         
         m_threadDoneSignal.Close();
         m_threadDoneSignal = null;

      }


      void StopThreads()
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.StopThreads: Stoping Threads");
         m_dataProcessor.Stop();
      }

      // kill the threads
      void EliminateThreads()
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.EliminateThreads: Destroying Page Queue");
         this.m_dataProcessorThread.Abort();
         this.m_dataProcessorThread = null;
         this.m_pagePrintingQueueThread.Abort();
         this.m_pagePrintingQueueThread = null;
      }



      #endregion

      #region variable_level

      #region pump

      #region hookups

      #region command_channel
      /// <summary>
      /// delegate callback function for triggering the command receive
      /// </summary>
      event CommandBufferFromPrinterEventHandler IHostPrinterCommandPrinterSide.CommandBufferFromPrinter
      {
         // Hook up the event handlers
         add
         {
            m_commandBufferFromPrinter += value;
         }

         // Remove the event handlers
         remove
         {
            m_commandBufferFromPrinter -= value;
         }
      }

      /// <summary>
      /// this method fires the event to hook us up to the bus
      /// internal
      /// </summary>  
      /// <param name="commandBufferFromPrinterArgs"></param>
      void IPrinterEmulatorPrivate.FireCommandBufferFromPrinter(CommandBufferFromPrinterEventArgs commandBufferFromPrinterArgs)
      {
         if (null != m_commandBufferFromPrinter)
         {
            m_commandBufferFromPrinter(this, commandBufferFromPrinterArgs);
         }
      }


      #endregion
      #region Rx_monitors
      void IPrinterEmulatorPrivate.PrinterJobDataParser_PrinterPageRxStarted(object sender, PrinterPageRxStartedEventArgs e)
      {

      }

      void IPrinterEmulatorPrivate.PrinterJobDataParser_PrinterCardRxStarted(object sender, PrinterCardRxStartedEventArgs e)
      {
         if (ErrorStatus == GenericPrinterErrorStatusEnum.eSTATUS_READY)
            FirePrinterErrorStatusChanged(new PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_FDR_FEEDING)); 
      }


      void IPrinterEmulatorPrivate.PrinterJobDataParser_PrinterCardRxFinished(object sender, PrinterCardRxFinishedEventArgs e)
      {

         m_cardQueue.AddCard(e.PrinterCard);
      }


      /// <summary>
      /// This method delivers a job input channel buffer to the printer parser.
      /// </summary>
      void IPrinterEmulatorPrivate.ParsePrintingBuffer(byte[] inputBuffer)
      {

      }

      void IHostPrinterCommandPrinterSide.CommandBufferToPrinterEventHandler(object sender, CommandBufferToPrinterEventArgs commandBufferToPrinterArgs)
      {
            if (null != commandBufferToPrinterArgs)
            {
                byte[] b = new byte[commandBufferToPrinterArgs.Buffer.Length];
                if (null != commandBufferToPrinterArgs.Buffer)
                {
                    commandBufferToPrinterArgs.Buffer.CopyTo(b, 0);
                }
                MainPollingEventEncapsulationType et = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.COMMAND_CHANNEL_RXD, b);

                m_syncedEventQueue.Enqueue(et);             // Queue the raw page Rxed event
                m_mainPollingSignal.Set();
            }
      }

      /// <summary>
      /// The event  handler is when data arrives on the data serial port to the printer.
      /// called by the bus as a result of the mainpolling thread detecting an event
      /// </summary>
      /// <param name="rxBuffer">the buffer on the serial port buffer</param>
      protected internal virtual void CommandBufferToPrinterIncidentHandler(byte[] rxBuffer)
      {
         Boolean wasCancelCommand = false;
         IPrinterEmulatorPrivate me = this;
            // parse the rx buffer incoming on the command channel
         me.ParseIncomingCommandBuffer(rxBuffer,ref wasCancelCommand);
            // fire back the response and anything else left in the command response buffers 
            ArrayList theRxBuffers = me.GetOutgoingCommandResponse();
            if (null != theRxBuffers)
            {
               foreach (byte[] responseBuffer in theRxBuffers)   // this should fire curedencoder or listen() in the testers
               {
                  me.FireCommandBufferFromPrinter(new CommandBufferFromPrinterEventArgs(responseBuffer));
               }
            }
      }


      /// <summary>
      /// parseIncomingCommandBuffer 
      /// To be overriden.
      /// </summary>
      /// <param name="theBuffer">the buffer to be parsed</param>
      void IPrinterEmulatorPrivate.ParseIncomingCommandBuffer(byte[] theBuffer, ref bool wasCancelCommand)
      {
         // needs to be overridden
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.ParseIncomingCommandBuffer: No parsing performed " + m_threadName);
      }


      /// <summary>
      /// GetOutgoingCommandResponses, virtual, To be overriden.
      /// </summary>
      /// <returns>an arraylist of one or more responses</returns>
      ArrayList IPrinterEmulatorPrivate.GetOutgoingCommandResponse()
      {
         // needs to be overridden
         PrinterEngineTrace.TraceInfo("PrinterEngineBase.GetOutgoingCommandResponse: No response " + m_threadName);
         return null;
      }

      #endregion


      #region datachannel_2DP_hookups
      /// <summary>
      /// delegate callback function for the data buffer that is going to the printer
      /// </summary>
      event ParallelDataBufferFromPrinterEventHandler IHostPrinterDataPrinterSide.ParallelDataBufferFromPrinter
      {
         // Hook up the event handlers
         add
         {
            m_dataBufferFromPrinter += value;
         }

         // Remove the event handlers
         remove
         {
            m_dataBufferFromPrinter -= value;
         }
      }

      /// <summary>
      /// this method fires the event to hook us up to the bus
      /// internal
      /// </summary>  
      /// <param name="dataBufferFromPrinterArgs"></param>
      void IPrinterEmulatorPrivate.FireDataBufferFromPrinter(ParallelDataBufferFromPrinterEventArgs dataBufferFromPrinterArgs)
      {
         if (null != m_dataBufferFromPrinter)
         {
            PrinterEngineTrace.TraceInfo("CPrinterEngineBase.FireDataBufferFromPrinter: ");
            m_dataBufferFromPrinter(this, dataBufferFromPrinterArgs);
         }
      }

      /// <summary>
      /// ASync arrival handler for the incoming port 2DP buffers.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="dataBufferToPrinterArgs"></param>
      void IHostPrinterDataPrinterSide.ParallelDataBufferToPrinterEventHandler(object sender, ParallelDataBufferToPrinterEventArgs dataBufferToPrinterArgs)
      {
            if (null != dataBufferToPrinterArgs)
            {
                byte[] b = new byte[dataBufferToPrinterArgs.Buffer.Length];
                if (null != dataBufferToPrinterArgs.Buffer)
                {
                    dataBufferToPrinterArgs.Buffer.CopyTo(b, 0);
                }
                MainPollingEventEncapsulationType et = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.DATA_CHANNEL_RXD , b);

                m_syncedEventQueue.Enqueue(et);             // Queue the raw page Rxed event
                m_mainPollingSignal.Set();
            }
      }

      /// <summary>
      /// Handles the aftermath of the incoming 2DP event.
      /// </summary>
      /// <param name="rxBuffer"></param>
      private void DataBufferToPrinterIncidentHandler(byte[] rxBuffer)
      {
         m_dataProcessor.ProcessBuffer(rxBuffer);

      }

      #endregion
      #region parser_response_event
      /// <summary>
      /// Hooked up to the output event of the job data input parser
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="lastRequestFromParserArgs"></param>
      private void LastRequestFromParserEventHandler(object sender, LastRequestFromParserEventArgs lastRequestFromParserArgs)
      {
         // check for null
         if ((null != lastRequestFromParserArgs) && (PrinterResponseRequest.NoRequest != (PrinterResponseRequest)lastRequestFromParserArgs.LastRequestThisPacket))
          { 
            MainPollingEventEncapsulationType et = new MainPollingEventEncapsulationType(MainPollingEventsSeenType.RESPONSE_FROM_PARSER, lastRequestFromParserArgs.LastRequestThisPacket);

            m_syncedEventQueue.Enqueue(et);             // Queue the raw page Rxed event
            m_mainPollingSignal.Set();
         }
         else
            return;
      }

      /// <summary>
      /// The Rx parser needs to respond back to the source
      /// </summary>
      /// <param name="lastRequestThisPacket">what is the request, NOTE -- in all cases this method will cause
      /// at least one response, even if the printer is telling the ddpc that it has no status to respond to
      /// and the ddpc is going to ignore.
      /// 
      /// The expectations of the ddpc state is the reason we continue on here.</param>
      private void LastRequestFromParserIncidentHandler(PrinterResponseRequest lastRequestThisPacket)
      {
         IPrinterEmulatorPrivate me = this;
            // core expectation
         if (PrinterResponseRequest.NoRequest != lastRequestThisPacket)  
         {
            m_lastRequestThisPacket = lastRequestThisPacket;
            // process the outgoing 2DP buffer,  and send the response if any
            byte[] outgoing2DPBuffer = me.GetOutgoingDataResponse();
            if (null != outgoing2DPBuffer)
            {
               me.FireDataBufferFromPrinter(new ParallelDataBufferFromPrinterEventArgs(outgoing2DPBuffer));
            }
         }
      }

      #endregion

      #region Page_like_events
      void IPrinterEmulatorPrivate.PageEndTimerExpiredEventHandler(object printerEngine)
      {
         IPrinterEmulatorPrivate me = this;                       // to access protected members
         #region prior_comments
         // If Job was cancel and page queue is empty,
         // move the last printed page to history channel

         // Cancelled job page should only be moved to history channel if
         // they were printed successfully before the job cancel command
         // was received. 

         #endregion
            if (false == m_goingThroughPrintQueue)
            {

               m_errorStatus = GenericPrinterErrorStatusEnum.eSTATUS_READY;   // changes card count icon on the driver ui
               // The jobs have been printed, ready to count down on the printer front panel.
               m_cardCount++;
               m_dataProcessor.PrinterJobDataParser.BytesAvailable = DEFAULT_MEMORY_REMAINING;

            }
          m_activeRxingPage.TimeEndedRxing = DateTime.Now;
          m_activeRxingPage.EndPageRxdSignal.Set();
         
          me.CreateCurrentPage();

      }

      /// <summary>
      /// Called on a page finished ejection.
      /// </summary>
      /// <param name="printerPage"></param>
      private void PageFinishedEjectingIncidentHandler(IParallelPrinterPagePublic printerPage)
      {
         PrinterEngineTrace.TraceInfo("CPrinterEngineBase.PageFinishedEjectingIncidentHandler {0}", m_threadName);
         IPrinterEmulatorPrivate me = this;    // to access protected members
         printerPage.TimeEndedRxing = DateTime.Now;
         printerPage.EndPageRxdSignal.Set();
         me.CreateCurrentPage();

      }

      #region page_printed_events

      event ParallelPrinterPagePrintedEventHandler IPrinterEmulatorPublic.ParallelPrinterPagePrinted
      {
         // Hook up the event handlers
         add
         {
            m_parallelPrinterPagePrinted += value;
         }

         // Remove the event handlers
         remove
         {
            m_parallelPrinterPagePrinted -= value;
         }
      }

      /// <summary>
      /// Internal event method, sets off the page complete event for the next layer up
      /// </summary>
      /// <param name="evPageComplete"></param>
      void IPrinterEmulatorPrivate.FireParallelPrinterPagePrinted(ParallelPrinterPagePrintedEventArgs evPageComplete)
      {
         if (null != m_parallelPrinterPagePrinted)
         {
            PrinterEngineTrace.TraceInfo("PrinterEngineBase.FirePageComplete: " + m_threadName);
            m_parallelPrinterPagePrinted(this, evPageComplete);
         }
      }
      #endregion


      #endregion

      //Event queue methods

      // This concept originated in c/win32 and is suboptimal but worked.
      // The concept is fancy version of polling over the "eventChannels" as they became possibilities
      // to be fired, passing off to prescribed methods, which inspected the events, popped them off 
      // the queue and then responded depending on the state variables in the event.

      // EVENTS (at the moment) are 
      //
      // 1. a command has arrived off the command channel  -> calls CommandBufferToPrinterIncidentHandler
      //
      // 2. a data buffer arrived on the data channel  ->  calls DataBufferToPrinterIncidentHandler
      //
      // 3. the last transaction was responded to by the parser -> calls LastRequestFromParserIncidentHandler
      //
      // 4. a page has finally been ejected from the printer.  -> calls PageFinishedEjectingIncidentHandler
      //
      // 5. the printer error status has changed -> calls PrinterErrorStatusChangedIncidentHandler
      //
      // flow is started off by a call to MainPollingLoop



      /// <summary>
      /// The real workhorse thread for the emulator classes.
      /// </summary>
      public virtual void MainPollingLoop()
      {
         m_dataProcessor.PrinterJobDataParser.LastRequestFromParser += new LastRequestFromParserEventHandler(LastRequestFromParserEventHandler);
               

         while (m_keepGoing)
         {
            
            // block here and the bus will set us off
            m_mainPollingSignal.WaitOne();

            // get the next event that's been seen
            while (m_syncedEventQueue.Count != 0)
            {
               // transfer the events to the actual event handlers
               MainPollingEventEncapsulationType eventData = (MainPollingEventEncapsulationType)m_syncedEventQueue.Dequeue();
               switch (eventData.EventSeen)
               {
                  case MainPollingEventsSeenType.COMMAND_CHANNEL_RXD:
                     {
                        CommandBufferToPrinterIncidentHandler((byte[])eventData.ObjectMarriedToEvent);        // Base class event
                     }
                     break;
                  case MainPollingEventsSeenType.DATA_CHANNEL_RXD:
                     {
                        DataBufferToPrinterIncidentHandler((byte[])eventData.ObjectMarriedToEvent);
                     }
                     break;
                  case MainPollingEventsSeenType.RESPONSE_FROM_PARSER:
                     {
                        LastRequestFromParserIncidentHandler((PrinterResponseRequest) eventData.ObjectMarriedToEvent);
                     }
                     break;
                  case MainPollingEventsSeenType.PAGE_FINISHED_EJECTING:
                        PageFinishedEjectingIncidentHandler((IParallelPrinterPagePublic)eventData.ObjectMarriedToEvent);   
                     break;

                  case MainPollingEventsSeenType.STATUS_CHANGED:
                     {
                        PrinterErrorStatusChangedIncidentHandler((PrinterErrorStatusChangedEventArgs)eventData.ObjectMarriedToEvent);   
                     }
                     break;                  
            }

         
           
            eventData = null;
            Thread.Sleep(0);          // can't detect termination of mainpollingloop in next bit if there's no sleep here...
         }
        }
      }

      /// <summary>
      /// A base class implementation of the method to getting data response from the printer.
      /// To be overriden.
      /// </summary>
      /// <returns>the response buffer</returns>
      byte[] IPrinterEmulatorPrivate.GetOutgoingDataResponse()
      {
         // needs to be overridden
        return null;
      }



      #endregion


      #region command_responding

      /// <summary>
      /// Called by ParseCommandBuffer and the SendPrinterStatusPacket
      /// to get the address of the status after it has been determined.
      /// </summary>
      public virtual void GetPrinterStatus()
      {
         PrinterEngineTrace.TraceInfo("PrinterEngineBase.GetPrinterStatus: Determining printer status");
         // get the emulator to determine the status of the printer again and reset printer voltage
         m_printerInfoSource.DeterminePrinterStatus();

         // refresh own's copy of the printer status structure
         m_printerInfo = m_printerInfoSource.CurrentPrinterStatus;
      }
      /// <summary>
      /// Called by ParseCommandBuffer and the SendPrinterStatusPacket
      /// to get the address of the status after it has been determined.
      /// </summary>
      public virtual void GetRibbonStatus()
      {
         PrinterEngineTrace.TraceInfo("PrinterEngineBase.GetPrinterStatus: Determining ribbon status");
         // get the emulator to determine the status of the printer again
         m_printerInfoSource.DeterminePrinterRibbon();

         // refresh own's copy of the printer status structure
         m_printerInfo = m_printerInfoSource.CurrentPrinterStatus;
      }
      #endregion


      #endregion
      #endregion

      #region utility_methods

      /// <summary>
      /// use this once in a while to detect mem overruns while copying arrays
      /// </summary>
      /// <param name="src"></param>
      /// <param name="srcIndex"></param>
      /// <param name="dst"></param>
      /// <param name="dstIndex"></param>
      /// <param name="count"></param>
      public unsafe static void CopyByteArray(byte[] src, int srcIndex, byte[] dst, int dstIndex, int count)
      {
          if (src == null || srcIndex < 0 ||
              dst == null || dstIndex < 0 || count < 0)
          {
              throw new ArgumentException();
          }

          int srcLen = src.Length;
          int dstLen = dst.Length;
          if (srcLen - srcIndex < count ||
              dstLen - dstIndex < count)
          {
              throw new ArgumentException();
          }

          fixed (byte* pSrc = src, pDst = dst)
          {
              byte* ps = pSrc + srcIndex;
              byte* pd = pDst + dstIndex;
              for (int i = 0; i < count / 4; i++)
              {
                  *((int*)pd) = *((int*)ps);
                  pd += 4;
                  ps += 4;
              }
              for (int i = 0; i < count % 4; i++)
              {
                  *pd = *ps;
                  pd++;
                  ps++;
              }
          }
      }
      #endregion      // used very rarely..

      #region properties

      #region external

      ///<summary>
      /// Gets the printer configuration
      ///</summary>
        public PrinterMutualConfig PrinterInfo
      {
         get { return m_printerInfo; }
      }

      /// <summary>
      /// A flag to handle when printer is busy waiting  
      /// for data from PC during print process.  
      /// </summary>
      public bool BusyPrinting
      {
         get { return m_busyFlag; }
         set { m_busyFlag = value; }
      }

      /// <summary>
      /// the end job wass seen flag for saving time between jobs
      /// </summary>
      public virtual Boolean EndJobWasSeen
      {
         set { m_endJobSeen = value; }
         get { return m_endJobSeen; }
      }


      /// <summary>
      /// The ribbon list
      /// </summary>
      String[] IPrinterEmulatorPublic.RibbonList { get { return m_ribbonList; } }
      /// <summary>
      /// The film list
      /// </summary>
      String[] IPrinterEmulatorPublic.FilmList { get { return m_filmList; } }
      /// <summary>
      /// The lamination list
      /// </summary>
      String[] IPrinterEmulatorPublic.LamList { get { return m_lamList; } }

      /// <summary>
      /// Gets/Sets the message that the printer is providing to the ddpc.
      /// In most cases when the printer is not ready this prints the dialog box operator message.
      /// </summary>      
      public String[] LcdDisplay
      {
         set { m_lcdDisplay = value; }
         get { return m_lcdDisplay; }
      }

      /// <summary>
      /// Gets/Sets the side of the card about to pass through the printer's mechanism
      /// </summary>
      public CardSideType CardSide
      {
         get { return m_cardSide; }
         set { m_cardSide = value; }
      }

      /// <summary>
      ///  Gets/Sets  T==>  feeds equivalent to Rx but only due to exception conditions.
      /// </summary>
      public bool ExceptionFeed
      {
         get { return m_exceptionFeed; }
         set { m_exceptionFeed = value; }
      }

      /// <summary>
      /// Gets/Sets a flag to save the printed pages as jpg
      /// </summary>
      public bool SavePagesToJpg
      {
            get { return m_savePagesToJpg; }
            set { m_savePagesToJpg = value; }
      }

      /// <summary>
      /// Gets/Sets the state of the printer's printing status
      /// </summary>
      bool IPrinterEmulatorPublic.GoingThroughPrintQueue
      {
         get { return m_goingThroughPrintQueue; }
         set { m_goingThroughPrintQueue = value; }
      }
      /// <summary>
      /// the same as above
      /// </summary>
      bool IPrinterEmulatorPrivate.GoingThroughPrintQueue
      {
         get { return m_goingThroughPrintQueue; }
         set { m_goingThroughPrintQueue = value; }
      }

      /// <summary>
      /// Gets/Sets the printer buffers for examination
      /// </summary>
      public bool ExamineData
      {
         get { return m_examineData; }
         set { m_examineData = value; }
      }

      /// <summary>
      ///Gets/Sets Look for Utopia job header Tx as well
      /// </summary>
      public bool LookJobHeader
      {
         get { return m_lookJobHeader; }
         set { m_lookJobHeader = value; }
      }

      /// <summary>
      /// Gets/Sets the amount of time that the printer has to print the page
      /// </summary>
      int IPrinterEmulatorPublic.PanelPrintTime
      {
         get { return m_panelPrintTime; }
         set { m_panelPrintTime = value; }
      }
      /// <summary>
      /// See above
      /// </summary>
      int IPrinterEmulatorPrivate.PanelPrintTime
      {
         get { return m_panelPrintTime; }
         set { m_panelPrintTime = value; }
      }

      /// <summary>
      /// Gets/Sets the amount of time that the printer has to feed the page/card
      /// </summary>
      int IPrinterEmulatorPublic.FeedTime
      {
         get { return m_secondsToFeed; }
         set { m_secondsToFeed = value; }
      }
      /// <summary>
      ///  See above
      /// </summary>
      int IPrinterEmulatorPrivate.FeedTime
      {
         get { return m_secondsToFeed; }
         set { m_secondsToFeed = value; }
      }

      /// <summary>
      /// Gets/Sets the amount of time that it takes to transfer the ribbon after a page has exited
      /// </summary>
      int IPrinterEmulatorPublic.TransferTime
      {
         get { return m_secondsToTransfer; }
         set { m_secondsToTransfer = value; }
      }
      /// <summary>
      ///  See above
      /// </summary>
      int IPrinterEmulatorPrivate.TransferTime
      {
         get { return m_secondsToTransfer; }
         set { m_secondsToTransfer = value; }
      }

      /// <summary>
      /// Gets/Sets the page timeout value
      /// </summary>
      int IPrinterEmulatorPublic.PageTimeout
      {
         get { return m_pageTimeout; }
         set { m_pageTimeout = value; }
      }
      /// <summary>
      /// See above
      /// </summary>
      int IPrinterEmulatorPrivate.PageTimeout
      {
         get { return m_pageTimeout; }
         set { m_pageTimeout = value; }
      }

      /// <summary>
      /// Gets/sets the printer number
      /// </summary>
      public int PrinterNumber
      {
         get { return m_printerNumber; }
         set { m_printerNumber = value; }
      }

      ///<summary>
      /// Gets/Sets the thread object.
      ///</summary>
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

      /// <summary>
      /// Gets/Sets the printers threadname, for debugging
      /// </summary>
      public string ThreadName
      {
         set { m_threadName = value; }
         get { return m_threadName; }
      }

      /// <summary>
      /// Gets/Sets the printers encryption key.
      /// </summary>
      public byte[] Key
      {
         set { m_dataProcessor.PrinterJobDataParser.Key = value; }
      }
      #endregion

      #region internal

      /// <summary>
      /// The printer information source
      /// </summary>
      IPrinterInfoSourceInternal IPrinterEmulatorPrivate.PrinterInformationSource
      {
          get { return m_printerInfoSource; }
          set { m_printerInfoSource = value; }
      }

      /// <summary>
      /// The ribbon list
      /// </summary>
      String[] IPrinterEmulatorPrivate.RibbonList { set { m_ribbonList = value; } }
      /// <summary>
      /// The film list
      /// </summary>
      String[] IPrinterEmulatorPrivate.FilmList { set { m_filmList = value; } }
      /// <summary>
      /// The lamination list
      /// </summary>
      String[] IPrinterEmulatorPrivate.LamList { set { m_lamList = value; } }

      /// <summary>
      /// The page currently being printed
      /// </summary>
     IParallelPrinterPagePublic IPrinterEmulatorPrivate.ActiveRxingPage
      {
         set { m_activeRxingPage = value; }
         get { return m_activeRxingPage; }
      }

      /// <summary>
      ///  The number of cards in the magazine
      /// </summary>
      uint IPrinterEmulatorPrivate.CardCount
      {
         get
         {
            if (false == m_cardCountAvailableSignal.WaitOne(STOP_TIMEOUT*1000,false))
                PrinterEngineTrace.TraceInfo("PrinterEngineBase.CardCount: GETTING TIMED OUT");
            uint cardCount = m_cardCount;
            m_cardCountAvailableSignal.Set();
            return cardCount;
         }
         set
         {
            if (false == m_cardCountAvailableSignal.WaitOne(STOP_TIMEOUT * 1000, false))
                PrinterEngineTrace.TraceInfo("PrinterEngineBase.CardCount: SETTING TIMED OUT");           
            m_cardCount = value;
            m_cardCountAvailableSignal.Set();
         }
      }
      /// <summary>
      /// The 2DP information parser
      /// </summary>
      IDataProcessorInternal IPrinterEmulatorPrivate.DataProcessor
      {
         set { m_dataProcessor = value; }
         get { return m_dataProcessor; }
      }

      /// <summary>
      /// The page 'print' queue reference
      /// </summary>
      IPageQueueInternal IPrinterEmulatorPrivate.PagePrintingQueue
      {
         set { m_pagePrintingQueue = value; }
         get {return  m_pagePrintingQueue; }
      }

      /// <summary>
      /// The card 'print' queue reference
      /// </summary>
      ICardQueueInternal IPrinterEmulatorPrivate.CardPrintingQueue
      {
         set { m_cardQueue = value; }
         get { return  m_cardQueue; }
      }

      /// <summary>
      /// The printer error status, guarded against concurrent access
      /// </summary>
      internal GenericPrinterErrorStatusEnum ErrorStatus
      {
         get
         {
            if (false == m_errorStatusAvailableSignal.WaitOne(STOP_TIMEOUT * 1000, false))
                PrinterEngineTrace.TraceInfo("PrinterEngineBase.ErrorStatus: GETTING TIMED OUT"); 
            GenericPrinterErrorStatusEnum errorStatus = m_errorStatus;
            m_errorStatusAvailableSignal.Set(); 
            return errorStatus;
         }
         set
         {
             if (false == m_errorStatusAvailableSignal.WaitOne(STOP_TIMEOUT * 1000, false))
                 PrinterEngineTrace.TraceInfo("PrinterEngineBase.ErrorStatus: SETTING TIMED OUT");  
            m_errorStatus = value;
            m_errorStatusAvailableSignal.Set();
            
         }
      }
      GenericPrinterErrorStatusEnum IPrinterEmulatorPrivate.ErrorStatus
      {
          get { return this.ErrorStatus; }
          set { this.ErrorStatus = value; }
      }
      #endregion
      #endregion

      #region IDisposable
      ~BasePrinterEmulator()
      {
          Dispose(false);
      }

      /// <summary>
      /// IDisposable interface implementation
      /// </summary>
      public virtual void Dispose()
      {
          Dispose(true);
          GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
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

      protected virtual void DisposeUnmanagedObjects()
      {
          if (m_dataProcessor != null)
          {
              m_dataProcessor.Dispose();
              m_dataProcessor = null;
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
          if (m_errorStatusAvailableSignal != null) 
          {
              m_errorStatusAvailableSignal.Close();
              m_errorStatusAvailableSignal = null;
          }
          if (m_cardCountAvailableSignal != null) 
          {
              m_cardCountAvailableSignal.Close();
              m_cardCountAvailableSignal = null;
          }
          if (m_memoryRemainingAvailableSignal != null) 
          {
              m_memoryRemainingAvailableSignal.Close();
              m_memoryRemainingAvailableSignal = null;
          }

          if (m_activeRxingPage != null)
          {
              m_activeRxingPage.Dispose();
              m_activeRxingPage = null;
          }
          if (m_pagePrintingQueue != null) 
          {
              m_pagePrintingQueue.Dispose();
              m_pagePrintingQueue = null;
          }

          #region dispose_eventhandlers
          if (m_parallelPrinterPagePrinted != null)
          {
              Delegate[] delegates = m_parallelPrinterPagePrinted.GetInvocationList();
              foreach (Delegate eventHandler in delegates)
              {
                  try
                  {
                      m_parallelPrinterPagePrinted -= (ParallelPrinterPagePrintedEventHandler)(eventHandler);
                  }
                  catch (Exception exc)
                  {
                      PrinterEngineTrace.TraceInfo("CPrinterEngineBase.DisposeUnmanagedObjects: Exception={0} ", exc.Message);
                  }
              }
              m_parallelPrinterPagePrinted = null;
          }
          if (m_commandBufferFromPrinter != null)
          {
              Delegate[] delegates = m_commandBufferFromPrinter.GetInvocationList();
              foreach (Delegate eventHandler in delegates)
              {
                  try
                  {
                      m_commandBufferFromPrinter -= (CommandBufferFromPrinterEventHandler)(eventHandler);
                  }
                  catch (Exception exc)
                  {
                      PrinterEngineTrace.TraceInfo("CPrinterEngineBase.DisposeUnmanagedObjects: Exception={0} ", exc.Message);
                  }
              }
              m_commandBufferFromPrinter = null;
          }
          if (m_dataBufferFromPrinter != null)
          {
              Delegate[] delegates = m_dataBufferFromPrinter.GetInvocationList();
              foreach (Delegate eventHandler in delegates)
              {
                  try
                  {
                      m_dataBufferFromPrinter -= (ParallelDataBufferFromPrinterEventHandler)(eventHandler);
                  }
                  catch (Exception exc)
                  {
                      PrinterEngineTrace.TraceInfo("CPrinterEngineBase.DisposeUnmanagedObjects: Exception={0} ", exc.Message);
                  }
              }
              m_dataBufferFromPrinter = null;
          }
          #endregion
      }

      protected virtual void DisposeManagedObjects()
      {          
          if (m_notSyncedEventQueue != null) {
              m_notSyncedEventQueue = null;
          }
          if (m_syncedEventQueue != null)
          {
              m_syncedEventQueue = null;
          }
          if (m_dataProcessorThread != null)
          {
              m_dataProcessorThread.Abort();
              m_dataProcessorThread = null;
          }
      }
        #endregion

    }
 }
