using System;

using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// CPrinterInfoSourceBase is a base class that will be inherited to the specific CPrinterInfoSource class that corresponds
	/// to the printer emulated (ie hdp5000printer.cs uses CPrinterInfoSource, CPrinterInfoSourceInfoPublic, CPrinterInfoSourceConstants, etc.)
	/// </summary>
	/// <remarks>
	///		<para>Name: CPrinterInfoSourceBase.cs</para>
	///		<para>Version:		1.0</para>
	/// </remarks>
	public class PrinterInfoSourceBase: IPrinterInfoSourceInternal
	{
		/// <summary>
		/// Null until DeterminePrinterRibbon runs or PrinterMutualConfig is set; the ribbon,
		/// remaining-percent and capability getters dereference it without that check.
		/// </summary>
		private PrinterMutualConfig		m_printerMutualInfo;
		private PrinterInstanceConfig	m_printerInstanceInfo;

		private bool			m_cacheValid;
		/// <summary>
		/// Film values live outside the cached status, so InvalidateCache and a rebuild leave them
		/// untouched.
		/// </summary>
		private string			m_filmGenericPartNumber;
		private string			m_filmSecureMarkPartNumber;
		private	string			m_filmType;

		/* -----------------------------------------------------------------------------*/
		/// <summary>
		/// Class constructor,default mode.
		/// </summary>
		public PrinterInfoSourceBase()
		{
			m_printerInstanceInfo = new PrinterInstanceConfig();
		}

		/* -----------------------------------------------------------------------------*/
		/// <summary>
		/// Class constructor--set it up to emulate one of the printer models.
		/// </summary>
		/// <param name="printerInstanceInfo">The configuration of the printer instance to emulate.</param>
		public PrinterInfoSourceBase( PrinterInstanceConfig printerInstanceInfo )
		{
			m_printerInstanceInfo	= printerInstanceInfo;
		}

		#region IPrinterInfoSourcePublic Members

		/* ------------------------------------------------------------------------------ */
		/// <summary>
		/// Determines the printer status; virtual so subclasses can read it from the
		/// emulated printer's memory.
		/// </summary>
		public virtual void DeterminePrinterStatus()
		{
			DeterminePrinterRibbon();
		}

		/* ------------------------------------------------------------------------------ */
		/// <summary>
		/// Determine the current ribbon values from the printer emulator, and then stuff them
		/// in the cached information variable for fast access by our clients.
		/// </summary>
		public virtual void DeterminePrinterRibbon()
		{
			// Rebuilds only when invalid, and then with placeholders: "(None)" for each ribbon
			// string and 0 percent remaining.
			if ( !m_cacheValid )
			{
				m_printerMutualInfo									= new PrinterMutualConfig();

				m_printerMutualInfo.RibbonGenericPartNumber			= "(None)";
				m_printerMutualInfo.RibbonSecureMarkPartNumber		= "(None)";
				m_printerMutualInfo.RibbonType						= "(None)";
				m_printerMutualInfo.RibbonRemainingPercent			= 0;

				if( m_printerMutualInfo != null )
				{
					m_cacheValid = true;
				}
			}
		}

		/* -----------------------------------------------------------------------------*/
		/// <summary>
		///	Invalidate the printer object caches by setting a flag, telling the 
		/// get information calls that they'll have to fetch the values from the hardware
		/// instead of the stored cachings.
		/// </summary>
		public virtual void InvalidateCache()
		{
			// The next CurrentPrinterStatus read rebuilds the status; the other getters keep
			// returning the old object until then.
			m_cacheValid = false;
		}

		/// <summary>
		/// The only member that refreshes an invalid cache before returning.
		/// </summary>
		public virtual PrinterMutualConfig CurrentPrinterStatus
		{
			get
			{
				if ( !m_cacheValid )
				{
					DeterminePrinterStatus( );
				}

				return m_printerMutualInfo;
			}
		}

		public virtual string FilmGenericPartNumber
		{
			set
			{
				m_filmGenericPartNumber	= value;
			}
			get
			{
				return m_filmGenericPartNumber;
			}
		}

		public virtual string FilmSecureMarkPartNumber
		{
			set
			{
				m_filmSecureMarkPartNumber	= value;
			}
			get
			{
				return m_filmSecureMarkPartNumber;
			}
		}

		public virtual string FilmType
		{
			set
			{
				m_filmType	= value;
			}
			get
			{
				return m_filmType;
			}
		}

		public virtual string RibbonGenericPartNumber
		{
			get
			{
				return m_printerMutualInfo.RibbonGenericPartNumber;
			}
		}

		public virtual string RibbonSecureMarkPartNumber
		{
			get
			{
				return m_printerMutualInfo.RibbonSecureMarkPartNumber;
			}
		}

		public virtual string RibbonType
		{
			get
			{
				return m_printerMutualInfo.RibbonType;
			}
		}

		#endregion
		#region IPrinterInfoPrivate

		public virtual int RibbonRemainingPercent
		{
			get
			{
				return m_printerMutualInfo.RibbonRemainingPercent;
			}
		}

		public virtual int FilmRemainingPercent
		{
			get
			{
				return m_printerMutualInfo.FilmRemainingPercent;
			}
		}

		public virtual int LaminationRemainingPercent
		{
			get
			{
				return m_printerMutualInfo.LaminationRemainingPercent;
			}
		}

		public virtual bool HasLaminator
		{
			get
			{
				return m_printerMutualInfo.HasLaminator;
			}
		}

		public virtual bool HasFlipper
		{
			get
			{
				return m_printerMutualInfo.HasFlipper;
			}
		}

		public virtual bool HasMagEncoder
		{
			get
			{
				return m_printerMutualInfo.HasMagEncoder;
			}
		}

		public virtual bool SecureMarkEnabled
		{
			get
			{
				return m_printerMutualInfo.SecureMarkEnabled;
			}
		}
		#endregion

		/// <summary>
		/// Setting true skips the rebuild, so CurrentPrinterStatus then returns whatever
		/// m_printerMutualInfo holds, null included.
		/// </summary>
		public virtual bool CacheValid
		{
			get
			{
				return m_cacheValid;
			}

			set
			{
				m_cacheValid	= value;
			}
		}

		/// <summary>
		/// Replacing the status leaves CacheValid unchanged.
		/// </summary>
		public PrinterMutualConfig PrinterMutualConfig
		{
			set
			{
				m_printerMutualInfo = value;
			}

			get
			{
				return m_printerMutualInfo;
			}
		}

		public PrinterInstanceConfig PrinterInstanceInfo
		{
			set
			{
				m_printerInstanceInfo	= value;
			}

			get
			{
				return m_printerInstanceInfo;
			}
		}
	}
}
