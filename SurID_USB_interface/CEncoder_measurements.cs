/*
 * Numeric codes for measurements the encoder can report in its status while writing; the values
 * are sparse, so 9 and 13 are not used.
 */
namespace SurID_USB_interface{
    public static class CEncoder_measurements{
        // Measurements returned in status when measuring while writing
        public const ushort RF_LEVEL_WHILE_WRITING	= 6;
        public const ushort MEDIA_PULSE_COUNTING	= 7;
        public const ushort SWEEPER		= 8;
        public const ushort Y_SCALE		= 10;
        public const ushort Y_SCALE_PLUS_JUMP = 11;
        public const ushort FOCUS_ACQUIRE	= 12;
        public const ushort FOCUS_CONTROL	= 14;
    }
}
