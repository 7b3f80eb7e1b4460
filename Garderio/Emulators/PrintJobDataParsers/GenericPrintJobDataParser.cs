using System;


using Garderio.Emulators;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class GenericPrintJobDataParser : IPrinterJobDataParserPublic, IDisposable
	{
		private bool m_isDisposed;

		// support variables for constructing page buffer
		protected int m_lineRepeatCount;
		internal byte[] m_lineRaster;
		internal ushort m_lineNumber;
		internal int m_linesPerPage;
		internal int m_bytesThisLine; // Tracks # of bytes in a print line
		internal int m_bytesPerPrintLine;

		// The page being constructed
		internal IParallelPrinterPagePrivate m_activeRxingPage;
		internal IParallelPrinterCardPrivate m_activeRxingCard;
		internal IParallelPrinterDocumentPrivate m_activeRxingDocument;
		internal CardSideType m_currentCardSide;

		// Handlers for the page, card and document events
		internal PrinterPageRxStartedEventHandler m_printerPageRxStarted;
		internal PrinterPageRxFinishedEventHandler m_printerPageRxFinished;
		internal PrinterPageRxCanceledEventHandler m_printerPageRxCanceled;
		internal PrinterCardRxStartedEventHandler m_printerCardRxStarted;
		internal PrinterCardRxFinishedEventHandler m_printerCardRxFinished;
		internal PrinterDocumentRxFinishedEventHandler m_printerDocumentRxFinished;
		internal LastRequestFromParserEventHandler m_lastRequestFromParser;

		internal int m_rasterPointer;
		internal int m_printHeadStartLeft;
		internal int m_printHeadStartRight;

		// These are what users of the object will look at to 
		// determine how much data the emulator 'expects' to get
		// from them.  
		internal int m_bytesAvailable;
		// Input variables
		internal byte[] m_key;
		internal byte[][] m_magData;

		// The response buffer that gets populated via requests 
		// for more data from the parser
		internal byte[] m_responseBuffer;
		internal int m_lastRequestThisPacket;

		public GenericPrintJobDataParser()
		{
			m_lineRepeatCount = 0;
			m_lineRaster = null;
			m_lineNumber = 0;
			m_bytesThisLine = 0;
			m_bytesPerPrintLine = 0;
			m_rasterPointer = 0;
			m_printHeadStartLeft = 0;
			m_printHeadStartRight = 0;
			m_activeRxingDocument = null;
			m_activeRxingCard = null;
			m_currentCardSide = CardSideType.NeitherSide;
			m_magData = new byte[3][];
			m_activeRxingPage = new CParallelPrinterPage();
		}


		#region IPrinterJobDataParserPublic Members

		int IPrinterJobDataParserPublic.BytesAvailable
		{
			get { return m_bytesAvailable; }
			set { m_bytesAvailable = value; }
		}

		byte[] IPrinterJobDataParserPublic.Key { set { m_key = value; } }
		int IPrinterJobDataParserPublic.PrintHeadStartLeft
		{
			get { return m_printHeadStartLeft; }
			set { m_printHeadStartLeft = value; }
		}
		int IPrinterJobDataParserPublic.PrintHeadStartRight
		{
			get { return m_printHeadStartRight; }
			set { m_printHeadStartRight = value; }
		}
		byte[] IPrinterJobDataParserPublic.MagTrack1 
		{
			get { return m_magData[0]; } 
			set { m_magData[0] = value; } 
		}
		byte[] IPrinterJobDataParserPublic.MagTrack2 
		{
			get { return m_magData[1]; } 
			set { m_magData[1] = value; } 
		}
		byte[] IPrinterJobDataParserPublic.MagTrack3 
		{
			get { return m_magData[2]; } 
			set { m_magData[2] = value; } 
		}
		byte[] IPrinterJobDataParserPublic.ResponseBuffer { get { return m_responseBuffer; } }
		int IPrinterJobDataParserPublic.LastRequestThisPacket { get { return m_lastRequestThisPacket; } }
		#endregion

		#region IPrinterJobDataParserPublic Members
		public void ConvertToBitmaps(IParallelPrinterDocumentPublic printerDocument)
		{
			printerDocument.ConvertToBitmaps(m_printHeadStartLeft, m_printHeadStartRight);
		}
		public void ConvertToBitmap(CParallelPrinterPage printerPage)
		{
			printerPage.ConvertToBitmap(m_printHeadStartLeft, m_printHeadStartRight);
		}
		#endregion

		#region Parsing support
		public void ParseIncomingDataBuffer(byte[] theBuffer) { }
		#endregion

		#region Printer document support

		internal void StartNewPage()
		{
			m_activeRxingPage = new CParallelPrinterPage();
			m_activeRxingPage.StartPageRxdSignal.Set();
			m_activeRxingPage.TimeStartedRxing = DateTime.Now;
			FirePrinterPageRxStarted(new PrinterPageRxStartedEventArgs((IParallelPrinterPageInternal)m_activeRxingPage));
		}
		internal void EndCurrentPage()
		{
			if (m_activeRxingPage != null)
			{
				m_currentCardSide = m_activeRxingPage.SideNumber;
				m_activeRxingPage.TimeEndedRxing = DateTime.Now;
				m_activeRxingPage.EndPageRxdSignal.Set();
				FirePrinterPageRxFinished(new PrinterPageRxFinishedEventArgs((IParallelPrinterPageInternal)m_activeRxingPage));
			} // if
		}

		internal void StartNewCard()
		{
			m_activeRxingCard = new CParallelPrinterCard();
			FirePrinterCardRxStarted(new PrinterCardRxStartedEventArgs((IParallelPrinterCardInternal)m_activeRxingCard));
		}
		internal void EndCurrentCard()
		{
			FirePrinterCardRxFinished(new PrinterCardRxFinishedEventArgs((IParallelPrinterCardInternal)m_activeRxingCard));
		}

		internal void StartNewDocument(string ribbonTypeString)
		{
			m_activeRxingDocument = new CPrinterDocument(ribbonTypeString);
			m_activeRxingDocument.TimeStartedRxing = DateTime.Now;
			m_currentCardSide = CardSideType.FrontSide;
		}

		internal void EndCurrentDocument()
		{
			m_activeRxingDocument.TimeEndedRxing = DateTime.Now;
			FirePrinterDocumentRxFinished(new PrinterDocumentRxFinishedEventArgs((IParallelPrinterDocumentInternal)m_activeRxingDocument));
		}

		internal void PerformFlip()
		{
			if (m_currentCardSide == CardSideType.FrontSide
				|| m_currentCardSide == CardSideType.NeitherSide)
				m_activeRxingPage.SideNumber = CardSideType.BackSide;
			else
				m_activeRxingPage.SideNumber = CardSideType.FrontSide;
		}

		event PrinterPageRxStartedEventHandler IPrinterJobDataParserPublic.PrinterPageRxStarted
		{
			add { this.m_printerPageRxStarted += value; }
			remove { this.m_printerPageRxStarted -= value; }
		}
		internal void FirePrinterPageRxStarted(PrinterPageRxStartedEventArgs evPageComplete)
		{
			if (m_printerPageRxStarted != null)
				m_printerPageRxStarted(this, evPageComplete);
		}
		event PrinterPageRxFinishedEventHandler IPrinterJobDataParserPublic.PrinterPageRxFinished
		{
			add { this.m_printerPageRxFinished += value; }
			remove { this.m_printerPageRxFinished -= value; }
		}
		internal void FirePrinterPageRxFinished(PrinterPageRxFinishedEventArgs evPageComplete)
		{
			if (m_printerPageRxFinished != null)
				m_printerPageRxFinished(this, evPageComplete);
		}

		event PrinterPageRxCanceledEventHandler IPrinterJobDataParserPublic.PrinterPageRxCanceled
		{
			add { this.m_printerPageRxCanceled += value; }
			remove { this.m_printerPageRxCanceled -= value; }
		}
		internal void FirePrinterPageRxCanceled(PrinterPageRxCanceledEventArgs evPageComplete)
		{
			if (m_printerPageRxCanceled != null)
				m_printerPageRxCanceled(this, evPageComplete);
		}

		event PrinterCardRxStartedEventHandler IPrinterJobDataParserPublic.PrinterCardRxStarted
		{
			add { this.m_printerCardRxStarted += value; }
			remove { this.m_printerCardRxStarted -= value; }
		}
		internal void FirePrinterCardRxStarted(PrinterCardRxStartedEventArgs evCardComplete)
		{
			if (m_printerCardRxStarted != null)
				m_printerCardRxStarted(this, evCardComplete);
		}
		event PrinterCardRxFinishedEventHandler IPrinterJobDataParserPublic.PrinterCardRxFinished
		{
			add { this.m_printerCardRxFinished += value; }
			remove { this.m_printerCardRxFinished -= value; }
		}
		internal void FirePrinterCardRxFinished(PrinterCardRxFinishedEventArgs evCardComplete)
		{
			if (m_printerCardRxFinished != null)
				m_printerCardRxFinished(this, evCardComplete);
		}
		event PrinterDocumentRxFinishedEventHandler IPrinterJobDataParserPublic.PrinterDocumentRxFinished
		{
			add { this.m_printerDocumentRxFinished += value; }
			remove { this.m_printerDocumentRxFinished -= value; }
		}
		internal void FirePrinterDocumentRxFinished(PrinterDocumentRxFinishedEventArgs evPageComplete)
		{
			if (m_printerDocumentRxFinished != null)
				m_printerDocumentRxFinished(this, evPageComplete);
		}
		#endregion

		#region Parser Handshake support
		public byte[] GetOutgoingDataResponse()
		{
			return null;
		}

		event LastRequestFromParserEventHandler IPrinterJobDataParserPublic.LastRequestFromParser
		{
			add { this.m_lastRequestFromParser += value; }
			remove { this.m_lastRequestFromParser -= value; }
		}
		public void FireLastRequestFromParser(LastRequestFromParserEventArgs lastRequest)
		{
			if (m_lastRequestFromParser != null)
				m_lastRequestFromParser(this, lastRequest);
		}
		#endregion

		~GenericPrintJobDataParser()
		{
			// Finalizer calls Dispose(false)
			Dispose(false);
		}

		public virtual void Dispose()
		{
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}

		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the 
		// runtime from inside the finalizer and you should not reference 
		// other objects. Only unmanaged resources can be disposed.
		protected virtual void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this.m_isDisposed)
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if (disposing)
				{
					// Dispose managed resources.
					DisposeManagedObjects();
				}
				// Call the appropriate methods to clean up unmanaged resources here.
				// If disposing is false, only the following code is executed.
				DisposeUnmanagedObjects();

				// Note that this is not thread safe. Another thread could
				// start disposing the object after the managed resources are
				// disposed, but before the disposed flag is set to true.
				m_isDisposed = true;
			}
		}
		protected virtual void DisposeUnmanagedObjects()
		{
			// Remove all event handlers that point to external objects
			if (m_printerPageRxStarted != null)
			{
				Delegate[] delegates = m_printerPageRxStarted.GetInvocationList();
				foreach (Delegate d in delegates)
				{
					try
					{
						this.m_printerPageRxStarted -= (PrinterPageRxStartedEventHandler)d;
					}
					catch (Exception)
					{ // In case the item is garbage collected already
					}
				}
				m_printerPageRxStarted = null;
			}
			if (m_printerPageRxFinished != null)
			{
				Delegate[] delegates = m_printerPageRxFinished.GetInvocationList();
				foreach (Delegate d in delegates)
				{
					try
					{
						this.m_printerPageRxFinished -= (PrinterPageRxFinishedEventHandler)d;
					}
					catch (Exception)
					{ // In case the item is garbage collected already
					}
				}
				m_printerPageRxFinished = null;
			}
			if (m_printerPageRxCanceled != null)
			{
				Delegate[] delegates = m_printerPageRxCanceled.GetInvocationList();
				foreach (Delegate d in delegates)
				{
					try
					{
						this.m_printerPageRxCanceled -= (PrinterPageRxCanceledEventHandler)d;
					}
					catch (Exception)
					{ // In case the item is garbage collected already
					}
				}
				m_printerPageRxCanceled = null;
			}
			if (m_printerCardRxStarted != null)
			{
				Delegate[] delegates = m_printerCardRxStarted.GetInvocationList();
				foreach (Delegate d in delegates)
				{
					try
					{
						this.m_printerCardRxStarted -= (PrinterCardRxStartedEventHandler)d;
					}
					catch (Exception)
					{ // In case the item is garbage collected already
					}
				}
				m_printerCardRxStarted = null;
			}
			if (m_printerCardRxFinished != null)
			{
				Delegate[] delegates = m_printerCardRxFinished.GetInvocationList();
				foreach (Delegate d in delegates)
				{
					try
					{
						this.m_printerCardRxFinished -= (PrinterCardRxFinishedEventHandler)d;
					}
					catch (Exception)
					{ // In case the item is garbage collected already
					}
				}
				m_printerCardRxFinished = null;
			}
			if (m_printerDocumentRxFinished != null)
			{
				Delegate[] delegates = m_printerDocumentRxFinished.GetInvocationList();
				foreach (Delegate d in delegates)
				{
					try
					{
						this.m_printerDocumentRxFinished -= (PrinterDocumentRxFinishedEventHandler)d;
					}
					catch (Exception)
					{ // In case the item is garbage collected already
					}
				}
				m_printerDocumentRxFinished = null;
			}
		}
		protected virtual void DisposeManagedObjects()
		{
		}
	}
}
