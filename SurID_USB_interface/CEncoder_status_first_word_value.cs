/*
 * Values of the first word of the encoder status, split into progress states 0 to 9 and failure
 * states from 100 up. return_status_string in CSurID_USB_interface turns each of them into display
 * text.
 */
namespace SurID_USB_interface{
    public static class CEncoder_status_first_word_value{
        // Status values
        public const ushort  ENCODER_STATUS_POWER_UP_INITIALIZATION	= 0;
        public const ushort  ENCODER_STATUS_READY_FOR_CARD_REMOVAL		= 1;
        public const ushort  ENCODER_STATUS_READY_FOR_CARD		= 2;
        public const ushort  ENCODER_STATUS_LOADING_CARD			= 3;
        public const ushort  ENCODER_STATUS_READY_TO_WRITE_IMAGE		= 4;
        public const ushort  ENCODER_STATUS_WRITING_IMAGE			= 5;
        public const ushort  ENCODER_STATUS_IMAGE_WRITE_COMPLETED		= 6;
        public const ushort  ENCODER_STATUS_IMAGE_WRITE_FOCUS_SUSPECT  = 7;
        public const ushort  ENCODER_STATUS_IMAGE_FORCED_STOP		= 8;
        public const ushort  ENCODER_STATUS_EJECTING_CARD		= 9;
        /// <summary>
        /// ENCODER_STATUS_ERRORS has no case in return_status_string, so a status of 100 is shown
        /// as "Undefined status".
        /// </summary>
        public const ushort  ENCODER_STATUS_ERRORS			= 100;
        public const ushort  ENCODER_STATUS_POWER_UP_FAILED		= 101;
        public const ushort  ENCODER_STATUS_CARD_LOAD_FAILED		= 102;
        public const ushort  ENCODER_STATUS_FAILED_TO_WRITE_IMAGE	= 103;
        public const ushort  ENCODER_STATUS_FAILED_TO_EJECT_CARD	= 104;
    }


}
