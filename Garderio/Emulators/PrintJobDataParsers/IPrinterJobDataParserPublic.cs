using System;

using System.Timers;

namespace Garderio.Emulators.PrintJobDataParsers {
	#region Start_End_Page_Events
	//////////////////////////////////////////////////
	// PRINTER EVENT DELEGATES AND CLASSES
	// Classes which inherit from these delegates will
	// accept 'events' from the emulators.
	//////////////////////////////////////////////////
	public delegate void PrinterPageRxStartedEventHandler(
		object sender,
		PrinterPageRxStartedEventArgs e
	);
	public delegate void PrinterPageRxFinishedEventHandler(
		object sender,
		PrinterPageRxFinishedEventArgs e
	);
	public delegate void PrinterPageRxCanceledEventHandler(
		object sender,
		PrinterPageRxCanceledEventArgs e
	);
	public delegate void PrinterCardRxStartedEventHandler(
		object sender,
		PrinterCardRxStartedEventArgs e
	);
	public delegate void PrinterCardRxFinishedEventHandler(
		object sender,
		PrinterCardRxFinishedEventArgs e
	);
	public delegate void PrinterDocumentRxFinishedEventHandler(
		object sender,
		PrinterDocumentRxFinishedEventArgs e
	);
	public delegate void LastRequestFromParserEventHandler(
		object sender,
		LastRequestFromParserEventArgs e
	);
	#endregion Start_End_Page_Events

	public interface IPrinterJobDataParserPublic : System.IDisposable {

		#region printer_events

		event PrinterPageRxStartedEventHandler PrinterPageRxStarted;   
		event PrinterPageRxFinishedEventHandler PrinterPageRxFinished;
		event PrinterPageRxCanceledEventHandler PrinterPageRxCanceled;
		event PrinterCardRxStartedEventHandler PrinterCardRxStarted;
		event PrinterCardRxFinishedEventHandler PrinterCardRxFinished;
		event PrinterDocumentRxFinishedEventHandler PrinterDocumentRxFinished;
	
		#endregion printer_events
		
		// This event is associated with the new LPT emulator as well, BUT its use is completely
		// different from those in the old emulators.  The idea here is to have an event which
		// is thrown whenever a packet is received.  The LPT_Emulator catches the event and
		// issues a response, which is then managed by a second thread.  (This is true also
		// of the IrDA emulator, but not any of the serial printer emulators.)
		event LastRequestFromParserEventHandler LastRequestFromParser;

		int BytesAvailable {get; set; }
		byte[] Key {set; }
		int PrintHeadStartLeft {get; set; }
		int PrintHeadStartRight {get; set; }
		byte[] MagTrack1 {get; set; }
		byte[] MagTrack2 {get; set; }
		byte[] MagTrack3 {get; set; }
		byte[] ResponseBuffer {get; }
		int LastRequestThisPacket {get;}

		void ParseIncomingDataBuffer(byte[] theBuffer);
		byte[] GetOutgoingDataResponse();
		void FireLastRequestFromParser(LastRequestFromParserEventArgs lastRequest);
		void ConvertToBitmaps(IParallelPrinterDocumentPublic printerDocument); 
		void ConvertToBitmap(CParallelPrinterPage printerPage); 
	}
}
