/*
 * Lists printer activity states as integer codes in bands: general states from -2 to 6, card
 * handling from 20, encoding from 30, transfer from 70 and lamination at 90.
 */
namespace Garderio.Emulators.PrinterEmulators
{
	internal enum CurrentActivity
	{
		CurrentActivityUnknown = -1,
		CurrentActivityIdle = 0,
		CurrentActivityUnmapped = -2,
		CurrentActivityReady = 1,
		/// <summary>
		/// Members without an explicit value continue from Ready, so Printing is 2 and Exception is
		/// 6.
		/// </summary>
		CurrentActivityPrinting,
		CurrentActivityPaused,
		CurrentActivityWaitingForEject,
		CurrentActivityCancel,
		CurrentActivityException,
		CurrentActivityCardHopper = 20,
		CurrentActivityCardFeeding,
		CurrentActivityCardFlipping,
		CurrentActivityCardEjecting,
		CurrentActivityCardHandoff,
		CurrentActivityEncodeWait = 30,
		CurrentActivityEncodeMagStrip,
		CurrentActivityEncodeContact,
		CurrentActivityEncodeContactless,
		CurrentActivityEncodeProx,
		CurrentActivityTransferHeating = 70,
		CurrentActivityTransferCooling,
		CurrentActivityTransferBusy,
		CurrentActivityLamWaiting = 90
	};
}
