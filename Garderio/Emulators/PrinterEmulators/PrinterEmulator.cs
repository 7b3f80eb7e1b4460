/*
 * Declares the contracts a printer emulator is built from: enums for test cards and input-hopper
 * commands, a start/stop job listener that raises JobReceived, public and private
 * printer-information sources, a page queue, and the public and private faces of the emulator
 * itself. IPrinterEmulatorPublic merges IDisposable with the three host-side interfaces from
 * PrinterEmulatorSpec.cs. One emulator object therefore both takes command and data buffers from
 * the host and raises buffers back. The private face lists what an implementation shares across
 * its parts: the data processor, the page and card queues, the worker thread, the page being
 * received, and handlers for the parser's page and card events.
 */
using System;
using System.Collections;
using System.Threading;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrintJobDataParsers;


namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// Members carry implicit sequential values, from ePhotoCard = 0 through eFeedToRejectBin = 15,
    /// so inserting or reordering a member renumbers every member after it.
    /// </summary>
    internal enum TestType
    {
        ePhotoCard,
        eAlignmentCard,
        eResinCard,
        eMagCard,
        eResAngleCard,
        eRewritableCard,
        eMagCalibrateCard,
        eBlueTestCard,
        eUserSettingsCard,
        eEraseCard,
        eLamTestCard,
        eMoveContactCard,
        eMoveContactlessCard,
        eEjectCard,
        eMagRead,
        eFeedToRejectBin,
    }

    /// <summary>
    /// Values run from ToggleHopper = 0 to HopperUp = 5; Exception here is only a member name, not
    /// a type.
    /// </summary>
    internal enum InputHopperCommandType
    {
        ToggleHopper,
        HopperLeft,
        HopperRight,
        Exception,
        HopperDown,
        HopperUp,
    }

    /// <summary>
    /// JobReceivedEventHandler
    /// </summary>
    public delegate void JobReceivedEventHandler(object sender, JobReceivedEventArgs e);

    /// <summary>
    /// IPrinterEmulatorProccessingPublic
    /// </summary>
    public interface IPrinterEmulatorProcessingPublic
    {
        void Start();
        void Stop();
        event JobReceivedEventHandler JobReceived;
    }

    /// <summary>
    /// IPrintJobListener
    /// </summary>
    /// <remarks>IPrintJobListener</remarks>
    public interface IPrintJobListener : IPrinterEmulatorProcessingPublic
    {
        /// <summary>
        /// Adds the instance configuration to the start/stop/JobReceived contract, so a holder of
        /// the listener can both control it and read the PrinterInstanceConfig it carries.
        /// </summary>
        PrinterInstanceConfig PrinterInstanceInfo { get; }
    }

    //This is public as the emulator DLL uses it.
    /// <summary>
    /// IPrinterInfoSourcePublic
    /// </summary>
    /// <remarks>IPrinterInfoSourcePublic</remarks>
    public interface IPrinterInfoSourcePublic
    {
        string FilmGenericPartNumber { get; set; }
        string FilmSecureMarkPartNumber { get; set; }
        string FilmType { get; set; }
    }

    /// <summary>
    /// Ribbon, option and status values here are get-only, unlike the film properties in
    /// IPrinterInfoSourcePublic, which are all settable.
    /// </summary>
    public interface IPrinterInfoSourcePrivate
    {
        void DeterminePrinterStatus();
        void DeterminePrinterRibbon();
        void InvalidateCache();

        PrinterMutualConfig CurrentPrinterStatus { get; }

        string RibbonGenericPartNumber { get; }
        string RibbonSecureMarkPartNumber { get; }
        string RibbonType { get; }
        int RibbonRemainingPercent { get; }

        bool HasLaminator { get; }
        bool HasFlipper { get; }
        bool HasMagEncoder { get; }
        bool SecureMarkEnabled { get; }

        /// <summary>
        /// Unlike the other values here it can be set as well as read, next to InvalidateCache, so
        /// callers can mark the cache without calling a separate method.
        /// </summary>
        bool CacheValid { get; set;  }
    }

    /// <summary>
    /// Extends IDisposable, so whoever owns a page queue is expected to dispose it when finished
    /// with it.
    /// </summary>
    internal interface IPageQueuePrivate : IDisposable
    {
        /// <summary>
        /// NumberStarted can be assigned from outside the queue, while NumberInProcess below is
        /// read-only.
        /// </summary>
        uint NumberStarted { get; set; }
        int NumberInProcess { get; }
        IParallelPrinterPagePublic ActivePrintingPage { get; }

        void AddPage(IParallelPrinterPagePublic printerPage);
        void CancelPages();
        void ThreadStartHandler();
        void ThreadStop();
        void Start();
    }

    /// <summary>
    /// This is the PrinterEmulator we need based on the host application.
    /// This is passed in the constructor.
    /// </summary>
    /// <remarks>IPrinterEmulatorPublic</remarks>
    public interface IPrinterEmulatorPublic : IDisposable, IHostPrinter_PrinterSide, IHostPrinterCommandPrinterSide, IHostPrinterDataPrinterSide
    {
        bool GoingThroughPrintQueue { get; set; }
        bool ExamineData { get; set; }
        bool LookJobHeader { get; set; }
        bool SavePagesToJpg { get; set; }

        int FeedTime { get; set; }
        int TransferTime { get; set; }
        int PanelPrintTime { get; set; }
        int PageTimeout { get; set; }

        /// <summary>
        /// Get-only here, while IPrinterEmulatorPrivate declares the same three lists as set-only,
        /// so callers of the public interface can read them but cannot replace them.
        /// </summary>
        string[] RibbonList { get; }
        string[] FilmList { get; }
        string[] LamList { get; }

        string ThreadName { get; set; /* needed in the non-specialized factory functions */ }

        /// <summary>
        /// Write-only in this contract: a byte array can be assigned but never read back through
        /// IPrinterEmulatorPublic.
        /// </summary>
        byte[] Key { set; }

        /// <summary>
        /// Start receives a Thread from the caller rather than creating one. ThreadStartHandler
        /// below takes no parameters and returns void, which matches the ThreadStart signature.
        /// </summary>
        void Start(Thread thread);
        void Stop();

        void ThreadStartHandler();

        event ParallelPrinterPagePrintedEventHandler ParallelPrinterPagePrinted;
    }

    /// <summary>
    /// This is part 1 of the industry standard Generic printer, part 1 contains the functionality needed for printer independent DLL's
    /// </summary>
    /// <remarks>IPrinterEmulatorPrivate</remarks>
    internal interface IPrinterEmulatorPrivate
    {
        GenericPrinterErrorStatusEnum ErrorStatus { get; set; }
        uint CardCount { get; set; }

        IDataProcessorInternal DataProcessor { get; set; }

        IPageQueueInternal PagePrintingQueue { get; set; }
        ICardQueueInternal CardPrintingQueue { get; set; }
        Thread Thread { get; set; }

        IParallelPrinterPagePublic ActiveRxingPage { get; set; }

        string[] LcdDisplay { get; set; }

        bool ExceptionFeed { get; set; }

        CardSideType CardSide { get; set; }

        string[] RibbonList { set; }
        string[] FilmList { set; }
        string[] LamList { set; }

        int PrinterNumber { get; set; }


        IPrinterInfoSourceInternal PrinterInformationSource { get; set; }
        PrinterMutualConfig PrinterInfo { get; }

        /// <summary>
        /// These flags and the timing values below repeat members of IPrinterEmulatorPublic with
        /// the same names and types, so a class implementing both interfaces can satisfy each pair
        /// with one property.
        /// </summary>
        bool GoingThroughPrintQueue { get; set; }
        bool ExamineData { get; set; }
        bool LookJobHeader { get; set; }

        int FeedTime { get; set; }
        int PanelPrintTime { get; set; }
        int TransferTime { get; set; }
        int PageTimeout { get; set; }

        byte[] GetOutgoingDataResponse();
        /// <summary>
        /// The ref flag lets the parser report back whether the buffer held a cancel command; the
        /// caller must pass an assignable bool variable.
        /// </summary>
        void ParseIncomingCommandBuffer(byte[] theBuffer, ref bool wasCancelCommand);// Handles request/response comands
        ArrayList GetOutgoingCommandResponse();

        void CreateCurrentPage();
        void ParsePrintingBuffer(byte[] inputBuffer);

        //The page events.
        void FireParallelPrinterPagePrinted(ParallelPrinterPagePrintedEventArgs evParallelPrinterPagePrinted);
        //The dataBufferFromPrinter events.
        void FireDataBufferFromPrinter(ParallelDataBufferFromPrinterEventArgs evParallelDataBufferFromPrinter);
        //The commandBufferFromPrinter events.
        void FireCommandBufferFromPrinter(CommandBufferFromPrinterEventArgs evCommandBufferFromPrinter);
        //The error status events.
        void FirePrinterErrorStatusChanged(BasePrinterEmulator.PrinterErrorStatusChangedEventArgs e);
        /// <summary>
        /// Its single object parameter matches the System.Threading.TimerCallback signature.
        /// </summary>
        void PageEndTimerExpiredEventHandler(object printerPage);

        /// <summary>
        /// These three have the (sender, args) event-handler shape, so the data parser's page- and
        /// card-receive events can be subscribed to them directly.
        /// </summary>
        void PrinterJobDataParser_PrinterPageRxStarted(object sender, PrinterPageRxStartedEventArgs e);
        void PrinterJobDataParser_PrinterCardRxStarted(object sender, PrinterCardRxStartedEventArgs e);
        void PrinterJobDataParser_PrinterCardRxFinished(object sender, PrinterCardRxFinishedEventArgs e);
    }
}
