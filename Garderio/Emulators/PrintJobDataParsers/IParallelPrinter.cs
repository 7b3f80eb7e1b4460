/*
 * Declares the private and public contracts for a received parallel-printer page and document. A
 * page holds its raw received buffers, one raster byte array per ribbon panel, line geometry,
 * receive timing and start/end signals. The public page adds decrypted buffers, an overlay raster,
 * a rendered bitmap and cancel/finish flags. The public document exposes its cards, the current
 * side, the ribbon type and bitmap conversion from the two print-head start offsets.
 */
using System;
using System.Timers;
using System.Collections;
using System.Drawing;

namespace Garderio.Emulators.PrintJobDataParsers {
    internal interface IParallelPrinterPagePrivate {
        int BytesPerLine { get; set; }
        /// <summary>
        /// A ManualResetEvent stays signalled once set, so a thread that waits after the page start
        /// was already received still returns at once.
        /// </summary>
        System.Threading.ManualResetEvent StartPageRxdSignal { get; set; }
        System.DateTime TimeStartedRxing { get; set; }
        System.Threading.ManualResetEvent EndPageRxdSignal { get; set; }
        System.DateTime TimeEndedRxing { get; set; }
        /// <summary>
        /// There is no setter, so callers fill this list in place rather than replacing it.
        /// </summary>
        System.Collections.ArrayList RawBuffers { get; }
        int PanelLineCount { get; set; }
        byte[] YellowRaster { get; set; }
        byte[] MagentaRaster { get; set; }
        byte[] CyanRaster { get; set; }
        byte[] BlackRaster { get; set; }
        byte[] InhibitRaster { get; set; }
        byte[] FlorescentRaster { get; set; }
        byte[] RewritableRaster { get; set; }
        byte[] ResinScrambleRaster { get; set; }
    	CardSideType SideNumber {get; set;}
    	ArrayList DecryptedBuffersPriv {get;set;}
    	String RibbonType{get;set;}
        /// <summary>
        /// Dispose is declared directly rather than through IDisposable, so a page typed by this
        /// interface cannot be used in a using statement.
        /// </summary>
        void Dispose();
    }

    /// <summary>
    /// Unlike the page interfaces, the document contract inherits IDisposable.
    /// </summary>
    internal interface IParallelPrinterDocumentPrivate : IDisposable {
        System.DateTime TimeStartedRxing { get; set; }
        System.DateTime TimeEndedRxing { get; set; }
    }
    public interface IParallelPrinterDocumentPublic{
	  ArrayList Cards{get;}
	  CardSideType CurrentSide {get;}
	  System.DateTime TimeStartedRxing { get; }
	  System.DateTime TimeEndedRxing { get; }
	  string RibbonType{get;}
	  bool FinishedPrinting{get;set;}
	  bool WasCanceled{get;set;}
	  void ConvertToBitmaps(int printHeadStartLeft, int printHeadStartRight);
    }

    public interface IParallelPrinterPagePublic {
        System.Threading.ManualResetEvent StartPageRxdSignal { get; set; }
        System.DateTime TimeStartedRxing { get; set; }
        System.Threading.ManualResetEvent EndPageRxdSignal { get; set; }
        System.DateTime TimeEndedRxing { get; set; }
        bool WasCanceled { get; set; }
        System.Collections.ArrayList DecryptedBuffers { get; }
        System.Collections.ArrayList RawBuffers { get; }
        int BytesPerLine { get; set; }
        int PanelLineCount { get; set; }
        byte[] YellowRaster { get; set; }
        byte[] MagentaRaster { get; set; }
        byte[] CyanRaster { get; set; }
        byte[] BlackRaster { get; set; }
        byte[] InhibitRaster { get; set; }
        byte[] FlorescentRaster { get; set; }
        byte[] RewritableRaster { get; set; }
        byte[] ResinScrambleRaster { get; set; }
        byte[] OverlayRaster { get; set; }
        Bitmap RasterBitmap { get; set; }
		CardSideType SideNumber {get; set;}
		String RibbonType{get;set;}
		bool FinishedPrinting {get; set;}
		void Dispose();
    }
}
