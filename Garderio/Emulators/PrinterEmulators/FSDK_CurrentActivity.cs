/*
 * Defines the same activity codes as CurrentActivity with every value written out, so each member
 * matches its counterpart there by number (Printing 2, LamWaiting 90).
 */
namespace Garderio.Emulators.PrinterEmulators
{
	internal enum FSDK_CURRENT_ACTIVITY
	{
		eFSDKCurrentActivityUnmapped = -2,
		eFSDKCurrentActivityUnknown = -1,
		eFSDKCurrentActivityIdle = 0,
		eFSDKCurrentActivityReady = 1,
		eFSDKCurrentActivityPrinting = 2,
		eFSDKCurrentActivityPaused = 3,
		eFSDKCurrentActivityWaitingForEject = 4,
		eFSDKCurrentActivityCancel = 5,
		eFSDKCurrentActivityException = 6,
		eFSDKCurrentActivityCardHopper = 20,
		eFSDKCurrentActivityCardFeeding = 21,
		eFSDKCurrentActivityCardFlipping = 22,
		eFSDKCurrentActivityCardEjecting = 23,
		eFSDKCurrentActivityCardHandoff = 24,
		eFSDKCurrentActivityEncodeWait = 30,
		eFSDKCurrentActivityEncodeMagStrip = 31,
		eFSDKCurrentActivityEncodeContact = 32,
		eFSDKCurrentActivityEncodeContactless = 33,
		eFSDKCurrentActivityEncodeProx = 34,
		/// <summary>
		/// The bands leave gaps, so a value such as 7 or 25 names no member.
		/// </summary>
		eFSDKCurrentActivityTransferHeating = 70,
		eFSDKCurrentActivityTransferCooling = 71,
		eFSDKCurrentActivityTransferBusy = 72,
		eFSDKCurrentActivityLamWaiting = 90
	};
}
