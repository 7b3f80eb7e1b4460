/*
 * Command numbers sent as the first argument to simple_test and sendLscWriteCommand. Each constant
 * is an int, but its value fits in a byte, so it converts implicitly to the byte parameters those
 * methods take.
 */
namespace SurID_encoder_interface
{
     static class SurID_command
    {
    public const int SET_READ_POWER =	1;
    public const int SET_WRITE_POWER =	2;
    public const int PULSE_NULL =	3;
    public const int SET_Y_MOTOR_VALUE =	4;
    public const int HOME_HEAD =	5;
    public const int SEEK_TO_TRACK_FROM_HOME =	6;
    public const int JUMP_TRACK_FORWARD =	7;
    public const int JUMP_TRACK_REVERSE =	8;
    /// <summary>
    /// write_values_to_flash_sector waits on status after each packet it sends with this command.
    /// </summary>
    public const int WRITE_FLASH_SECTOR =	9;
    /// <summary>
    /// The FPGA routine sends this once before any XFER_FPGA_PROGRAM_BYTES chunk.
    /// </summary>
    public const int ERASE_FPGA_PROGRAM =	10;
    public const int XFER_FPGA_PROGRAM_BYTES =	11;
    public const int SET_DAC_VALUE =	12;
    public const int SET_UNDEDICATED_SIGNALS =	13;
    public const int SET_FOCUS_INT_ON_OFF =	14;
    public const int SET_FOCUS_HOLD_ON_OFF =	15;
    public const int SET_XSCALE_TOLOAD_STOPAT =	16;
    public const int SET_XSCALE_FROMLOAD_STOPAT =	17;
    public const int START_SWEEP =	18;
    public const int GET_XY_POSITION =	19;
    public const int SET_FPGA_PROBE =	20;
    public const int X_MOTOR_THROTTLE =	21;
    public const int Y_MOTOR_THROTTLE =	22;
    public const int SET_NUMBER_OF_SWEEPS =	23;
    public const int SET_FOCUS_ENABLE_ON_OFF =	24;
    public const int OPEN_FOCUS_LOOP =	25;
    public const int CLOSE_FOCUS_LOOP =	26;
    public const int SET_FOCUS_HOLD_DAC_RATE =	27;
    public const int SET_XSCALE_TO_LOAD_1ST_EDGE =	28;
    public const int SET_XSCALE_TO_LOAD_2ND_EDGE =	29;
    public const int SET_AUTO_FOCUS =	30;
    /// <summary>
    /// encoder_is_sweeping sends this just before reading status byte 7.
    /// </summary>
    public const int SETUP_TO_REPORT_SERVO_STATE =	31;
    public const int STOP_SWEEPING = 32;
    public const int SET_EDGE_DETECTION = 33;
    public const int TRACKING_CALIBRATION =  34;
    public const int START_IMAGE_WRITE = 35;
    public const int CONTINUE_IMAGE_WRITE = 36;
    public const int SET_PATTERN_RESOLUTION = 37;
    public const int GET_PATTERN_WRT_PARMS = 38;
    public const int GET_SHUTTLE_CARD_REFERENCES = 39;
    public const int TEST_HEAD_POSITIONER = 40;
    public const int WRITE_A_TONE = 41;
    public const int ENABLE_WRITE = 42;
    /// <summary>
    /// get_drive_parameters sends this and the next command with a zero parameter.
    /// </summary>
    public const int SET_XSCALE_TOLOAD_1ST_EDGE_FOCAQR = 43;
    public const int SET_XSCALE_TOLOAD_2ND_EDGE_FOCAQR = 44;               
    public const int RETURN_MISC_PARAMETERS = 45;         
    }
}
