/*
 * Sector numbers 507–511 are in the form taken by write_values_to_flash_sector's flash_sector
 * argument. Each later group opens with a value equal to the number of zero-based indexes that
 * follow it.
 */
namespace SurID_encoder_interface
{
    static class SurID_encoder_flash_constants
    {
    public const ushort VELOCITY_TABLE_SECTOR =507;
    public const ushort FLASH_CONSTANTS_SECTOR =508;
    public const ushort FLASH_CAL_VALUES_SECTOR = 509;
    public const ushort FLASH_CARD_TYPE_SECTOR =510;
    public const ushort FLASH_DRIVE_ID_SECTOR = 511;

    /// <summary>
    /// Nine, matching indexes 0–8 below.
    /// </summary>
    public const ushort ENCODER_SPECIFIC_CAL_VALUES = 9;
    public const ushort HOME_HEAD_POSITION_COUNT = 0;
    public const ushort SWEEPER_COUNT_AT_HOME = 1;
    public const ushort LASER_READ_POWER = 2;
    public const ushort LASER_WRITE_POWER = 3;
    public const ushort SWEEPER_COUNT_AT_LOAD_POSITION = 4;
    public const ushort SHUTTLE_SLEW_LOOP_GAIN = 5;
    public const ushort TMR2_TIMEOUT_COUNT = 6;
    public const ushort SHUTTLE_SWEEP_LOOP_GAIN = 7;
    public const ushort MINIMUM_READ_LEVEL = 8;

    /// <summary>
    /// Seven, matching indexes 0–6 below.
    /// </summary>
    public const ushort ACROSS_ENCODERS_CONSTANTS = 7;
    public const ushort SHUTTLE_HOME_VELOCITY = 0;
    public const ushort TO_LOAD_VELOCITY_1 = 1;
    public const ushort TO_LOAD_VELOCITY_2 = 2;
    public const ushort HEAD_HOME_SLEW_RATE = 3;
    public const ushort SEEK_SLEW_RATE = 4;
    public const ushort MAXIMUM_SHUTTLE_VELOCITY = 5;
    public const ushort MAXIMUM_MINIMUM_PERIOD = 6;

    /// <summary>
    /// Three; the indexes 0–2 that follow are split by a blank line.
    /// </summary>
    public const ushort CARD_SPECIFIC_TYPE_CONSTANTS = 3;
    public const ushort HEAD_GET_FOCUS_POSITION = 0;

    public const ushort SWEEP_TARGET_FORWARD_FOCUS_ACQUIRE = 1;
    public const ushort SWEEP_TARGET_REVERSE_FOCUS_ACQUIRE = 2;
    }
}
