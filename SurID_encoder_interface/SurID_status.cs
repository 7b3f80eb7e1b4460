/*
 * Byte status codes; USB_READY is zero, the value the flash wait loop treats as done.
 */
namespace SurID_encoder_interface
{
    static class SurID_status
    {
    public const byte USB_READY = 0;
    public const byte USB_INITIALIZING = 1;
    public const byte USB_PROCESSING_COMMAND = 2;
    }
}
