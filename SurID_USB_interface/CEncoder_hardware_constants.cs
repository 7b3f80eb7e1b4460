/*
 * Named constants for the encoder hardware: USB buffer word counts, a timer interval, a
 * calibration key, and DAC and ADC selector addresses. CSurID_USB_interface reads USB_STATUS_WORDS
 * to size every status buffer it allocates.
 */
using System;

namespace SurID_USB_interface{
	 public static class CEncoder_hardware_constants{
	    // USB Buffer words
	    public const byte USB_COMMAND_ARRAY_WORDS = 5;
	    /// <summary>
	    /// Both encoder_status overloads allocate exactly this many words before calling the native
	    /// status function.
	    /// </summary>
	    public const byte USB_STATUS_WORDS = 8;

	    // Timer interval
	    public const double TIMEOUT_TIMER_MINIMUM_INTERVAL_SEC = 0.000170667;

	    // Tracking Calibration key
	    public const ushort TRACKING_CALIBRATION_KEY = 19067;

	    // Two constants related to DAC usage
	    public const ushort DAC_ZERO_LEVEL		= 0x7ff;
	    public const double DAC_GAIN			= 819.2;

    	// DACS selector values
    	public const int FOCUS_HOLD_DAC_ADDRESS = 0;
    	public const int Y_POSITION_DAC_ADDRESS = 1;

    	// ADC selector values
    	public const int ADC_LDMON_ADDRESS		= 0;
    	public const int ADC_READ_LEVEL_ADDRESS	= 1;
    	public const int ADC_Y_SCALE_ADDRESS		= 2;
    	public const int ADC_RF_SIGNAL_ADDRESS	= 3;			
    	public const int ADC_Z_SENSOR_ADDRESS	= 4;			
    	public const int ADC_FOCUS_ERROR_ADDRESS	= 5;			
    	public const int ADC_LENS_POSITION_ADDRESS= 6;		
    	public const int ADC_TRACK_ERROR_ADDRESS	= 7;			
    	public const int ADC_12V_MONITOR_ADDRESS	= 8;			
    }
}
