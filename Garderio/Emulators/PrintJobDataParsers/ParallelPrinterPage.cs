/*
 * Holds one side of a card while it is received and after it is decoded: raw and decrypted buffer
 * lists, timing and start and end signals, one raster per ink panel, and the finished bitmap.
 * Explicit public and internal interface members share the same fields, so a value set through one
 * view is seen through the other. ConvertToBitmap needs BytesPerLine, PanelLineCount and the
 * rasters to be set first, and it builds RasterBitmap from them. Dispose drops the buffer lists
 * and closes the three events; after that RawBuffers returns null and WasCanceled throws.
 */
using System;
using System.Collections;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;

namespace Garderio.Emulators.PrintJobDataParsers
{
	/// <summary> Parallel printer page. </summary>
	public class CParallelPrinterPage : IParallelPrinterPageInternal, IParallelPrinterPagePublic, IParallelPrinterPagePrivate
	{
		private bool m_isDisposed;
		private ArrayList m_rawBuffers;
		/// <summary>
		/// Synchronized wrapper over m_rawBuffers. Callers get only the wrapper, which locks each
		/// single call, but enumerating it still needs a lock on its SyncRoot.
		/// </summary>
		private ArrayList m_rawBuffersSync;
		private ArrayList m_decryptedBuffers;
		private ArrayList m_decryptedBuffersSync;
		/// <summary>
		/// Both signals start unsignalled, and no member here sets or resets them; they are handed
		/// out through the interfaces.
		/// </summary>
		private ManualResetEvent m_endPageRxdSignal;
		private ManualResetEvent m_startPageRxdSignal;
		private DateTime m_timeStartedRxing;
		private DateTime m_timeEndedRxing;

		/// <summary>
		/// One byte per pixel per panel, with 0 meaning no ink; CreateBitmap treats a null raster
		/// as no ink anywhere.
		/// </summary>
		private byte[] m_yellowRaster;
		private byte[] m_magentaRaster;
		private byte[] m_cyanRaster;
		private byte[] m_blackRaster;
		private byte[] m_inhibitRaster;
		private byte[] m_florescentRaster;
		private byte[] m_rewritableRaster;
		private byte[] m_resinScrambleRaster;
		private byte[] m_overlayRaster;
		private Bitmap m_rasterBitmap;

		private CardSideType m_sideNumber;
		private int m_bytesPerLine;
		/// <summary>
		/// Zero until set; ConvertToBitmap uses it as the bitmap height.
		/// </summary>
		private int m_panelLineCount;

		private ManualResetEvent m_wasCanceledAvailableSignal;
		private bool m_wasCanceled;
		private bool m_finishedPrinting;
		private string m_ribbonType;

		#region Constructors and Destructors

		public CParallelPrinterPage()
		{
			m_endPageRxdSignal = new ManualResetEvent(false);
			m_startPageRxdSignal = new ManualResetEvent(false);
			// Created signalled, so the first WasCanceled access does not wait.
			m_wasCanceledAvailableSignal = new ManualResetEvent(true);

			m_decryptedBuffers = new ArrayList();
			m_decryptedBuffersSync = ArrayList.Synchronized(m_decryptedBuffers);

			m_rawBuffers = new ArrayList();
			m_rawBuffersSync = ArrayList.Synchronized(m_rawBuffers);

			m_panelLineCount = 0;
		}

		#endregion

		#region Public Properties

		public bool WasCanceled
		{
			get
			{
				// WaitOne does not clear a ManualResetEvent, and its result is ignored, so the
				// value is read whether the wait succeeded or ran the full 5000 ms. Set leaves the
				// event signalled for the next caller.
				m_wasCanceledAvailableSignal.WaitOne(5000, false);
				bool wasCanceled = m_wasCanceled;
				m_wasCanceledAvailableSignal.Set();
				return wasCanceled;
			}

			set
			{
				m_wasCanceledAvailableSignal.WaitOne(5000, false);
				m_wasCanceled = value;
				m_wasCanceledAvailableSignal.Set();
			}
		}
		public bool FinishedPrinting
		{
			get { return m_finishedPrinting; }
			set { m_finishedPrinting = value; }
		}

		public int BytesPerLine
		{
			get { return m_bytesPerLine; }
			set { m_bytesPerLine = value; }
		}
		public int PanelLineCount
		{
			get { return m_panelLineCount; }
			set { m_panelLineCount = value; }
		}

		public byte[] YellowRaster
		{
			get { return m_yellowRaster; }
			set { m_yellowRaster = value; }
		}
		public byte[] MagentaRaster
		{
			get { return m_magentaRaster; }
			set { m_magentaRaster = value; }
		}
		public byte[] CyanRaster
		{
			get { return m_cyanRaster; }
			set { m_cyanRaster = value; }
		}
		public byte[] BlackRaster
		{
			get { return m_blackRaster; }
			set { m_blackRaster = value; }
		}
		public byte[] InhibitRaster
		{
			get { return m_inhibitRaster; }
			set { m_inhibitRaster = value; }
		}
		public byte[] FlorescentRaster
		{
			get { return m_florescentRaster; }
			set { m_florescentRaster = value; }
		}
		public byte[] RewritableRaster
		{
			get { return m_rewritableRaster; }
			set { m_rewritableRaster = value; }
		}
		public byte[] ResinScrambleRaster
		{
			get { return m_resinScrambleRaster; }
			set { m_resinScrambleRaster = value; }
		}
		public byte[] OverlayRaster
		{
			get { return m_overlayRaster; }
			set { m_overlayRaster = value; }
		}
		public Bitmap RasterBitmap
		{
			get { return m_rasterBitmap; }
			set { m_rasterBitmap = value; }
		}

		#endregion

		#region IParallelPrinterPagePublic Implementation

		CardSideType IParallelPrinterPagePublic.SideNumber
		{
			get { return m_sideNumber; }
			set { m_sideNumber = value; }
		}

		ArrayList IParallelPrinterPagePublic.RawBuffers
		{
			get { return m_rawBuffersSync; }
		}

		/// <summary>
		/// Reads m_decryptedBuffersSync, so a list assigned through DecryptedBuffersPriv is also
		/// what this returns.
		/// </summary>
		public ArrayList DecryptedBuffers
		{
			get { return m_decryptedBuffersSync; }
		}

		DateTime IParallelPrinterPagePublic.TimeStartedRxing
		{
			get { return m_timeStartedRxing; }
			set { m_timeStartedRxing = value; }
		}

		DateTime IParallelPrinterPagePublic.TimeEndedRxing
		{
			get { return m_timeEndedRxing; }
			set { m_timeEndedRxing = value; }
		}

		ManualResetEvent IParallelPrinterPagePublic.EndPageRxdSignal
		{
			get { return m_endPageRxdSignal; }
			// Replacing an event here means Dispose closes the replacement, not the original.
			set { m_endPageRxdSignal = value; }
		}

		ManualResetEvent IParallelPrinterPagePublic.StartPageRxdSignal
		{
			get { return m_startPageRxdSignal; }
			set { m_startPageRxdSignal = value; }
		}

		string IParallelPrinterPagePublic.RibbonType
		{
			get { return m_ribbonType; }
			set { m_ribbonType = value; }
		}

		#endregion

		#region IParallelPrinterPagePrivate Implementation

		CardSideType IParallelPrinterPagePrivate.SideNumber
		{
			get { return m_sideNumber; }
			set { m_sideNumber = value; }
		}

		ArrayList IParallelPrinterPagePrivate.RawBuffers
		{
			get { return m_rawBuffersSync; }
		}

		public ArrayList DecryptedBuffersPriv
		{
			get { return m_decryptedBuffersSync; }
			// Replaces only the wrapper field; m_decryptedBuffers still refers to the list the
			// constructor made, and Dispose nulls both.
			set { m_decryptedBuffersSync = value; }
		}

		DateTime IParallelPrinterPagePrivate.TimeStartedRxing
		{
			get { return m_timeStartedRxing; }
			set { m_timeStartedRxing = value; }
		}

		DateTime IParallelPrinterPagePrivate.TimeEndedRxing
		{
			get { return m_timeEndedRxing; }
			set { m_timeEndedRxing = value; }
		}

		ManualResetEvent IParallelPrinterPagePrivate.EndPageRxdSignal
		{
			get { return m_endPageRxdSignal; }
			set { m_endPageRxdSignal = value; }
		}

		ManualResetEvent IParallelPrinterPagePrivate.StartPageRxdSignal
		{
			get { return m_startPageRxdSignal; }
			set { m_startPageRxdSignal = value; }
		}

		string IParallelPrinterPagePrivate.RibbonType
		{
			get { return m_ribbonType; }
			set { m_ribbonType = value; }
		}

		#endregion

		public void ConvertToBitmap(int printHeadStartLeft, int printHeadStartRight)
		{
			// A rewritable raster, when present, is drawn in the black slot in place of
			// BlackRaster. Width is BytesPerLine minus both margins, for example 1200 − 107 − 0 =
			// 1093. CreateBitmap reads each raster at row × width + column, so every non-null
			// raster needs at least width × PanelLineCount bytes laid out at that width. Bitmap
			// rejects a width or height of zero or less with ArgumentException. As a colour
			// example, C 0, M 128, Y 0, K 0 gives R 255, G 127, B 255.
			if (RewritableRaster != null)
				RasterBitmap = ConvertYMCKIF.CreateBitmap(m_bytesPerLine - printHeadStartLeft - printHeadStartRight, m_panelLineCount,
														  m_yellowRaster, m_magentaRaster, m_cyanRaster, m_rewritableRaster, m_inhibitRaster, m_florescentRaster);
			else
				RasterBitmap = ConvertYMCKIF.CreateBitmap(m_bytesPerLine - printHeadStartLeft - printHeadStartRight, m_panelLineCount,
														  m_yellowRaster, m_magentaRaster, m_cyanRaster, m_blackRaster, m_inhibitRaster, m_florescentRaster);
		}

		#region IDisposable Members

		/// <summary>
		/// m_isDisposed makes later calls no-ops, so disposing through several interfaces closes
		/// the events only once.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing)
					DisposeManagedObjects();

				DisposeUnmanagedObjects();
				m_isDisposed = true;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region IParallelPrinterPagePublic.Dispose

		void IParallelPrinterPagePublic.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IParallelPrinterPagePublic.Dispose

		#region IParallelPrinterPagePrivate.Dispose

		void IParallelPrinterPagePrivate.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IParallelPrinterPagePrivate.Dispose

		#endregion

		private void DisposeUnmanagedObjects()
		{
		}

		private void DisposeManagedObjects()
		{
			// Nulling the wrapper and the list makes RawBuffers and DecryptedBuffers return null
			// afterwards; lists a caller already holds stay usable.
			if (m_rawBuffersSync != null)
				m_rawBuffersSync = null;

			if (m_rawBuffers != null)
				m_rawBuffers = null;

			if (m_decryptedBuffersSync != null)
				m_decryptedBuffersSync = null;

			if (m_decryptedBuffers != null)
				m_decryptedBuffers = null;

			// Close releases each event's handle, so a caller still holding one gets
			// ObjectDisposedException on WaitOne or Set; the nulled field makes this page's
			// WasCanceled throw NullReferenceException.
			if (m_endPageRxdSignal != null)
			{
				m_endPageRxdSignal.Close();
				m_endPageRxdSignal = null;
			}

			if (m_startPageRxdSignal != null)
			{
				m_startPageRxdSignal.Close();
				m_startPageRxdSignal = null;
			}

			if (m_wasCanceledAvailableSignal != null)
			{
				m_wasCanceledAvailableSignal.Close();
				m_wasCanceledAvailableSignal = null;
			}
		}
	}

	/// <summary> 	Event arguments for page rx started. </summary>
	public class PrinterPageRxStartedEventArgs : EventArgs
	{
		/// <summary>
		/// Stored as the internal interface and returned as the public one, so handlers see the
		/// public members.
		/// </summary>
		private IParallelPrinterPageInternal m_printerPage;

		internal PrinterPageRxStartedEventArgs(IParallelPrinterPageInternal printerPage)
		{
			m_printerPage = printerPage;
		}

		/// <summary> 	Gets the printer page. </summary>
		/// <value> 	The printer page. </value>
		public IParallelPrinterPagePublic PrinterPage
		{
			get { return m_printerPage; }
		}
	}

	/// <summary> 	Event arguments for page rx finished. </summary>
	public class PrinterPageRxFinishedEventArgs : EventArgs
	{
		private IParallelPrinterPageInternal m_printerPage;

		internal PrinterPageRxFinishedEventArgs(IParallelPrinterPageInternal printerPage)
		{
			m_printerPage = printerPage;
		}

		/// <summary> 	Gets the printer page. </summary>
		/// <value> 	The printer page. </value>
		public IParallelPrinterPagePublic PrinterPage
		{
			get { return m_printerPage; }
		}
	}

	/// <summary> 	Event arguments for page rx cnaceled. </summary>
	public class PrinterPageRxCanceledEventArgs : EventArgs
	{
		private IParallelPrinterPageInternal m_printerPage;

		internal PrinterPageRxCanceledEventArgs(IParallelPrinterPageInternal printerPage)
		{
			m_printerPage = printerPage;
		}

		/// <summary> 	Gets the printer page. </summary>
		/// <value> 	The printer page. </value>
		public IParallelPrinterPagePublic PrinterPage
		{
			get { return m_printerPage; }
		}
	}
}
