using System;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// Each member is one bit, so states combine with bitwise OR. No member is zero, so an empty
	/// value prints as 0 and means offline. Nothing here keeps ReverseIdle and ReverseTransfer from
	/// both being set.
	/// </summary>
	[FlagsAttribute()]
	public enum ParallelInterfaceStateFlags : ushort 
	{
		/// <summary>
		/// The printer is online and can accept and process I/O. If this bit is clear, 
		/// the printer is offline.
		/// </summary>
		Online = 0x0001,
        /// <summary>
        /// The printer cannot accept I/O. If this bit is clear, the printer can accept I/O if it is online.
        /// </summary>
		Busy = 0x0002,
        /// <summary>
        /// Reverse channel is not in use. If this bit is clear, the printer is using the reverse transfer phase.
        /// </summary>
		ReverseIdle = 0x0004,
        /// <summary>
        /// Reverse channel is in use. If this bit is clear, the printer is not using the reverse transfer phase.
        /// </summary>
		ReverseTransfer = 0x0008,
		/// <summary>
		/// The printer has detected an out-of-paper condition. If this bit is clear, 
		/// either the printer has no out-of-paper condition or this printer does not sense paper out.
		/// </summary>
		OutOfPaper = 0x0010,
		/// <summary>
		/// The printer has detected a printer error condition. If this bit is clear, 
		/// either the printer has no error condition or the printer does not sense errors.
		/// </summary>
		PrinterError = 0x0020,
	}
}
