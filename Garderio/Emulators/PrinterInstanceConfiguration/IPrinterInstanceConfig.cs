/*
 * Declares the readable and writable settings of one printer instance, which PrinterInstanceConfig
 * implements as plain fields.
 */
namespace Garderio.Emulators.PrinterInstanceConfiguration
{
    public interface IPrinterInstanceConfig
    {
        byte[] DevMode { get; set; }
        string DriverName { get; set; }
        string InstanceName { get; set; }
        uint RibbonTypeID { get; set; }
        string PortName { get; set; }
        int PortNumber { get; set; }
        EmulatorModelType PrinterModel { get; set; }
    }

}
