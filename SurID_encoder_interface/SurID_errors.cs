/*
 * Byte error codes 0–17, with NO_ERROR as zero. CSurID_encoder_functions compares reply bytes
 * directly and uses none of these names.
 */
namespace SurID_encoder_interface
{
    static class SurID_errors
    {    
    public const byte NO_ERROR = 0;
    public const byte  SPI_ERROR_1 =1;                      
    public const byte  SPI_ERROR_2 =2;
    public const byte  INITIALIZATION_ERROR=3;
    public const byte SEEK_HOMING_ERROR = 4 ;
    public const byte SEEK_ERROR = 5;
    public const byte CARD_UNLOAD_ERROR = 6;
    public const byte CARD_LOAD_ERROR = 7;
    public const byte HEAD_TO_HOME_ERROR = 8;
    public const byte HEAD_TO_FOCUS_POSITION_ERROR = 9;
    public const byte ACQUIRE_FOCUS_ERROR = 10;
    public const byte SHUTTLE_TO_LOAD_ERROR = 11;
    public const byte FAILED_TO_ACQUIRE_FOCUS = 12;
    public const byte PATTERN_WRITE_HAS_TERMINATED = 13;
    public const byte NOT_READY_FOR_COMMAND = 14;
    public const byte FOCUS_ERR_FROM_LOAD_WRITE = 15;
    public const byte FOCUS_ERR_TO_LOAD_WRITE = 16;
    public const byte PATTERN_WRT_SEEK_ERROR = 17;
  }
}
