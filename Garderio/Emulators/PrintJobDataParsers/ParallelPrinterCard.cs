/*
 * Holds the front and back pages of one card and exposes them through a public read view and an
 * internal read-write view, both backed by the same fields. AddPage places a page by its
 * SideNumber, so a page added through either interface is seen by both.
 * CPrinterDocument.ConvertToBitmaps also reads the internal fields directly. The event-argument
 * classes hand a card to handlers as its public view.
 */
using System;

namespace Garderio.Emulators.PrintJobDataParsers
{
	/// <summary> Parallel printer card. </summary>
	public class CParallelPrinterCard : IParallelPrinterCardInternal, IParallelPrinterCardPublic, IParallelPrinterCardPrivate
	{
		private bool m_isDisposed;
		/// <summary>
		/// Stored as the internal page interface, so every setter and AddPage casts to it; a page
		/// that does not implement IParallelPrinterPageInternal throws InvalidCastException.
		/// </summary>
		internal IParallelPrinterPageInternal m_frontSide;
		internal IParallelPrinterPageInternal m_backSide;
		internal bool m_backSideFirst;
		internal bool m_finishedPrinting;

		#region Constructors and Destructors

		public CParallelPrinterCard()
		{
		}

		#endregion

		#region IParallelPrinterCardPublic Implementation

		IParallelPrinterPagePublic IParallelPrinterCardPublic.FrontSide
		{
			get { return m_frontSide; }
		}

		IParallelPrinterPagePublic IParallelPrinterCardPublic.BackSide
		{
			get { return m_backSide; }
		}

		bool IParallelPrinterCardPublic.BackSideFirst
		{
			get { return m_backSideFirst; }
		}

		bool IParallelPrinterCardPublic.FinishedPrinting
		{
			get { return m_finishedPrinting; }
			set { m_finishedPrinting = value; }
		}

		/// <summary>
		/// BackSide goes to the back, while FrontSide and NeitherSide both go to the front. A
		/// second page for the same side replaces the first without disposing it.
		/// </summary>
		void IParallelPrinterCardPublic.AddPage(IParallelPrinterPagePublic page)
		{
			if (page.SideNumber == CardSideType.BackSide)
			{
				m_backSide = (IParallelPrinterPageInternal)page;
			}
			else
			{
				m_frontSide = (IParallelPrinterPageInternal)page;
			}
		}

		#endregion

		#region IParallelPrinterCardPrivate Implementation

		IParallelPrinterPagePrivate IParallelPrinterCardPrivate.FrontSide
		{
			get { return m_frontSide; }
			set { m_frontSide = (IParallelPrinterPageInternal)value; }
		}

		IParallelPrinterPagePrivate IParallelPrinterCardPrivate.BackSide
		{
			get { return m_backSide; }
			set { m_backSide = (IParallelPrinterPageInternal)value; }
		}

		bool IParallelPrinterCardPrivate.BackSideFirst
		{
			get { return m_backSideFirst; }
			set { m_backSideFirst = value; }
		}

		bool IParallelPrinterCardPrivate.FinishedPrinting
		{
			get { return m_finishedPrinting; }
			set { m_finishedPrinting = value; }
		}

		void IParallelPrinterCardPrivate.AddPage(IParallelPrinterPagePrivate page)
		{
			if (page.SideNumber == CardSideType.BackSide)
			{
				m_backSide = (IParallelPrinterPageInternal)page;
			}
			else
			{
				m_frontSide = (IParallelPrinterPageInternal)page;
			}
		}

		#endregion

		public void ConvertToBitmap(int printHeadStartLeft, int printHeadStartRight)
		{
		}

		#region IDisposable Members

		/// <summary>
		/// m_isDisposed turns repeat Dispose calls into no-ops.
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

		#region IParallelPrinterCardPublic.Dispose

		/// <summary>
		/// Every interface's Dispose runs the same Dispose(true), so disposing through any view
		/// ends the object once.
		/// </summary>
		void IParallelPrinterCardPublic.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IParallelPrinterCardPublic.Dispose

		#region IParallelPrinterCardPrivate.Dispose

		void IParallelPrinterCardPrivate.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IParallelPrinterCardPrivate.Dispose

		#endregion

		private void DisposeUnmanagedObjects()
		{
		}

		private void DisposeManagedObjects()
		{
		}
	}

	/// <summary> 	Event arguments for page rx started. </summary>
	public class PrinterCardRxStartedEventArgs : EventArgs
	{
		/// <summary>
		/// Handlers receive the card as IParallelPrinterCardPublic, which the internal interface
		/// converts to implicitly.
		/// </summary>
		private IParallelPrinterCardInternal m_printerPage;

		internal PrinterCardRxStartedEventArgs(IParallelPrinterCardInternal printerPage)
		{
			m_printerPage = printerPage;
		}

		/// <summary> 	Gets the printer page. </summary>
		/// <value> 	The printer page. </value>
		public IParallelPrinterCardPublic PrinterCard
		{
			get { return m_printerPage; }
		}
	}

	public class PrinterCardRxFinishedEventArgs : EventArgs
	{
		private IParallelPrinterCardInternal m_printerCard;

		internal PrinterCardRxFinishedEventArgs(IParallelPrinterCardInternal printerCard)
		{
			m_printerCard = printerCard;
		}

		public IParallelPrinterCardPublic PrinterCard
		{
			get { return m_printerCard; }
		}
	}
}
