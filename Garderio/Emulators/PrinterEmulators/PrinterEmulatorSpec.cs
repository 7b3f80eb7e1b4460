/*
 * Declares the host-facing side of the emulator: a command channel and a data channel, each
 * pairing an event the printer raises with a handler method the host side calls. Alongside them
 * are delegates for page-printed and page-canceled notifications and the PrinterResponseRequest
 * enum naming kinds of request and response. Buffers come in through the ToPrinter handler methods
 * and go out through the FromPrinter events. IPrinterEmulatorPublic in PrinterEmulator.cs inherits
 * both channel interfaces.
 */
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// IHostPrinterCommandPrinterSide
    /// </summary>
    /// <remarks>IHostPrinterCommandPrinterSide</remarks>
    public interface IHostPrinterCommandPrinterSide
    {
        /// <summary>
        /// Outgoing half of the command channel; the handler below is the incoming half and has the
        /// (sender, args) shape, so it can be subscribed directly to an event.
        /// </summary>
        event CommandBufferFromPrinterEventHandler CommandBufferFromPrinter;
        void CommandBufferToPrinterEventHandler(object sender, CommandBufferToPrinterEventArgs commandBufferToPrinterArgs);
    }

    /// <summary>
    /// IHostPrinterDataPrinterSide
    /// </summary>
    /// <remarks>IHostPrinterDataPrinterSide</remarks>
    public interface IHostPrinterDataPrinterSide
    {
        /// <summary>
        /// Same in/out pairing as the command channel, but carrying the parallel data buffer
        /// argument types.
        /// </summary>
        event ParallelDataBufferFromPrinterEventHandler ParallelDataBufferFromPrinter;
        void ParallelDataBufferToPrinterEventHandler(object sender, ParallelDataBufferToPrinterEventArgs dataBufferToPrinterArgs);
    }

    /// <summary>
    /// ParallelPrinterPagePrintedEventHandler
    /// </summary>
    public delegate void ParallelPrinterPagePrintedEventHandler(object sender, ParallelPrinterPagePrintedEventArgs e);

    /// <summary>
    /// PrinterPageCanceledEventHandler
    /// </summary>
    public delegate void PrinterPageCanceledEventHandler(object sender, PrinterPageCanceledEventArgs e);

    /// <summary>
    /// PrinterResponseRequest
    /// </summary>
    public enum PrinterResponseRequest : int
    {
        /// <summary>
        /// Only NoRequest has an explicit value, and the rest count up from it: EEPROMSettings = 1,
        /// DATA_NONE = 6, DATA_PRINT_JOB = 39 and DATA_LAST = 68, the largest. Adding a member in
        /// the middle shifts every later number, which changes what any stored or transmitted int
        /// value means.
        /// </summary>
        NoRequest = 0,
        EEPROMSettings,
        ErrorStatus,
        SecureMarkStatus,
        LCDInfo,
        /// <summary>
        /// None = 5, DATA_NONE = 6 and NoResponse = 48 are separate members from NoRequest = 0, so
        /// comparing against one of them never matches the others.
        /// </summary>
        None,
        DATA_NONE,
        DATA_CANCEL,
        DATA_CARD_COUNT,
        DATA_DEVICE_INFO,
        DATA_DEVICE_ERROR,
        DATA_FILM,
        DATA_LAMINATE_0,
        DATA_LAMINATE_1,
        DATA_RIBBON,
        DATA_PASSTHROUGH,
        DATA_PASSTHROUGH_SPACKET,
        DATA_PASSWORD,
        DATA_PASSWORD_DISABLE,
        DATA_PASSWORD_ENABLE,
        DATA_PASSWORD_SET_ADMIN,
        DATA_PASSWORD_SET_USER,
        DATA_PRINTER_ACTIVITY,
        DATA_PRINTER_ERROR,
        DATA_SECURE_INFO,
        DATA_SECURE_OEM_ENABLE,
        DATA_SERIAL_NUMBER,
        DATA_SETTING,
        DATA_SETTING_DEFAULT,
        DATA_SETTING_INIT,
        DATA_STATUS,
        DATA_HOPPER_SELECT,
        DATA_MOVE_TO,
        DATA_STATION_STATUS,
        DATA_LCD_INFO,
        DATA_SIM_BUTTON_PRESS,
        DATA_MAG_READ_STRIP,
        DATA_MAG_READ_STRIP_EX,
        DATA_MAG_DATA,
        DATA_PRINT_JOB,
        DATA_UTILITY_COMMAND,
        DATA_VERSION_INFO,
        DATA_SENSOR_STATUS,
        DATA_MOVE_TO_EX,
        ReadLanguagesAvailable,
        GetLanguageDisplayed,
        GetInstalledOptions,
        EepromFlags,
        NoResponse,
        MODEL_REVISION_INFO,
        BOARD_REVISION_INFO,
        E_CARD_STATUS,
        USER_STRUCTURE,
        DEFAULT_STRUCTURE,
        LAM_USER_STRUCTURE,
        LAM_DEFAULT_STRUCTURE,
        SENSOR_STATES,
        LCD_SINGLE_LINE,
        LCD_DUAL_LINE,
        SIM_BUTTON_PRESS,
        CALIBRATE_RIBBON,
        CANCEL_PRINT_JOB,
        CLEAN_PRINTER,
        SOLENOID_OPEN,
        LCD_BITMAP,
        JUST_OK,
        SELF_TEST_ERASE,
        GET_JOBS_IN_PRINTER,
        DATA_LAST,
    }
}
