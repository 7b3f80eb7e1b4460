/*
 * Numeric constants for the encoder; CSurID_encoder_functions uses none of them.
 */
namespace SurID_encoder_interface
{
    static class SurID_constants
    {
        public const double TIMEOUT_TIMER_MINIMUM_INTERVAL_SEC = 0.000170667;
        public const ushort TRACKING_CALIBRATION_KEY = 0x4a7b;   
        public const byte  DAC_ZERO_LEVEL = 127;
        public const double DAC_GAIN = 51.2;
    }
}
