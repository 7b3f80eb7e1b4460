/*
 * Model values stored by both configuration classes; an unset model field reads as DTC1000M, the
 * zero member.
 */
namespace Garderio.Emulators.PrinterInstanceConfiguration
{
    public enum EmulatorModelType
    {
        DTC1000M,
        DTC1000,
        DTC4000,
        DTC4500,
        C50,
        DTC1000Me,
        DTC1250e,
        DTC4250e,
        DTC4500e,
        HDP5000,
        HDP8500
    }
}
