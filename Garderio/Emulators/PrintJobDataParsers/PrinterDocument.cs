using System;
using System.Collections;

namespace Garderio.Emulators.PrintJobDataParsers
{
	/// <summary> CPrinterDocument interface </summary>
	public class CPrinterDocument : IParallelPrinterDocumentInternal, IParallelPrinterDocumentPublic, IParallelPrinterDocumentPrivate, IDisposable
	{
		private bool m_isDisposed;
		private ArrayList m_cards;
		/// <summary>
		/// Defaults to NeitherSide, the enum's zero value.
		/// </summary>
		private CardSideType m_currentSide;
		private DateTime m_timeStartedRxing;
		private DateTime m_timeEndedRxing;
		private string m_ribbonType;
		private bool m_finishedPrinting;
		private bool m_wasCanceled;

		#region Constructors and Destructors

		/// <summary> Default constructor. </summary>
		/// <remarks> 4/9/2005. </remarks>
		public CPrinterDocument()
		{
			m_cards = new ArrayList();
			// "NONE" rather than null, so a default-constructed document always has a non-null
			// RibbonType.
			m_ribbonType = "NONE";
		}

		/// <summary> Constructor that accepts the ribbonType. </summary>
		/// <param name="ribbonType"> Type of ribbon (YMCK, YMCKO, YMCKK...) </param>
		/// <remarks> 4/9/2005. </remarks>
		public CPrinterDocument(string ribbonType)
		{
			m_cards = new ArrayList();
			m_ribbonType = ribbonType;
		}

		#endregion

		#region Public Properties

		/// <summary> Gets and sets the cards. </summary>
		/// <value> The cards. </value>
		public ArrayList Cards
		{
			get { return m_cards; }
			// Replaces the whole list. Assigning null makes ConvertToBitmaps throw
			// NullReferenceException when it enumerates.
			set { m_cards = value; }
		}

		public CardSideType CurrentSide
		{
			get { return m_currentSide; }
			set { m_currentSide = value; }
		}

		#endregion

		#region IParallelPrinterDocumentPublic Implementation

		/// <summary>
		/// Read-only through the public interface. Only the private interface can set the receive
		/// times.
		/// </summary>
		DateTime IParallelPrinterDocumentPublic.TimeStartedRxing
		{
			get { return m_timeStartedRxing; }
		}

		DateTime IParallelPrinterDocumentPublic.TimeEndedRxing
		{
			get { return m_timeEndedRxing; }
		}

		#endregion

		#region IParallelPrinterDocumentPrivate Implementation

		DateTime IParallelPrinterDocumentPrivate.TimeStartedRxing
		{
			get { return m_timeStartedRxing; }
			set { m_timeStartedRxing = value; }
		}

		DateTime IParallelPrinterDocumentPrivate.TimeEndedRxing
		{
			get { return m_timeEndedRxing; }
			set { m_timeEndedRxing = value; }
		}

		#endregion

		public string RibbonType
		{
			get { return m_ribbonType; }
			set { m_ribbonType = value; }
		}
		public bool WasCanceled
		{
			get { return m_wasCanceled; }
			set { m_wasCanceled = value; }
		}
		public bool FinishedPrinting
		{
			get { return m_finishedPrinting; }
			set { m_finishedPrinting = value; }
		}

		public void ConvertToBitmaps(int printHeadStartLeft, int printHeadStartRight)
		{
			// Every element must be a CParallelPrinterCard, because the loop reads its internal
			// side fields. The foreach cast throws InvalidCastException on any other element type.
			foreach (CParallelPrinterCard card in m_cards)
			{
				if (card.m_frontSide != null)
				{
				}

				if (card.m_backSide != null)
				{
				}
			}
		}

		#region Virtual IDisposable Implementation

		/// <summary> Clean up any resources being used. </summary>
		/// <remarks> 4/9/2005. </remarks>
		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary> Dispose. </summary>
		/// <remarks> virtual IDisposable implementation </remarks>
		/// <param name="disposing"> true if disposing, false if not. </param>
		protected virtual void Dispose(bool disposing)
		{
			// The guard makes repeated Dispose calls harmless.
			if (!m_isDisposed)
			{
				if (disposing)
					DisposeManagedObjects();
				DisposeUnmanagedObjects();
				m_isDisposed = true;
			}
		}

		/// <summary> Dispose unmanaged objects. </summary>
		/// <remarks> 4/9/2005. </remarks>
		protected virtual void DisposeUnmanagedObjects()
		{
		}

		/// <summary> Dispose managed objects. </summary>
		/// <remarks> 4/9/2005. </remarks>
		protected virtual void DisposeManagedObjects()
		{
			// Only the reference is dropped; the cards themselves are not disposed. After disposal
			// Cards returns null, and ConvertToBitmaps throws.
			m_cards = null;
		}

		#endregion
	}

	/// <summary> 	Event arguments for page rx finished. </summary>
	public class PrinterDocumentRxFinishedEventArgs : EventArgs
	{
		private IParallelPrinterDocumentInternal m_printerDocument;

		internal PrinterDocumentRxFinishedEventArgs(IParallelPrinterDocumentInternal printerDocument)
		{
			m_printerDocument = printerDocument;
		}

		/// <summary> 	Gets the printer page. </summary>
		/// <value> 	The printer page. </value>
		public IParallelPrinterDocumentPublic PrinterDocument
		{
			get { return m_printerDocument; }
		}
	}
}
