using System;

using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// Converts film types between the generic film values and the printer model specific devmode values.
	/// </summary>
	/// <remarks>
	///		<para>Name: FilmConvertor.cs</para>
	/// </remarks>
	public static class FilmConvertor
	{
		/// <summary>
		/// Generic film types; the index into the generic film strings.
		/// </summary>
		private enum GENERIC_DEVMODE_FILM_TYPE
		{
			eNO_FILM = 0,			//no film type specified
			eCLEAR_INTM,			//Clear Intermediate film
			eHOLO_INTM,				//Holographic Intermediate film
			eDURABLE_INTM,			//Durable Intermediate Film ( FC 7522 )
			eENDFILMTYPES			// last item - MUST BE LAST...used to tell when we're through film strings in array	
		};

		private static string[] m_GENERIC_DEVMODE_FILM_STRINGS = new string[]
		{		
			  "NO_FILM"
			, "CLEAR_INTM"
			, "HOLO_INTM"					
			, "DURABLE_INTM"		
		};

		public enum DTC400_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_NONE				= 0
		};

		private static string[] m_DTC400_DEVMODE_FILM_STRINGS = new string[]
		{					
			  "NO_FILM"
		};

		public enum DTC550_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_NONE				= 0
		};

		private static string[] m_DTC550_DEVMODE_FILM_STRINGS = new string[]
		{					
			  "NO_FILM"
		};

		public enum HDP600_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_CLEAR_INTM		= 0,	// clear interm. film,
			FILM_TYPE_HOLO_INTM			= 1
		};

		private static string[] m_HDP600_DEVMODE_FILM_STRINGS = new string[]
		{		
			  "CLEAR_INTM"
			, "HOLO_INTM"
		};

		public enum HDP5000_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_CLEAR_INTM		= 0,	// clear interm. film,
			FILM_TYPE_HOLO_INTM			= 1,	// holo interm. film,
			FILM_TYPE_DURABLE_INTM		= 2		// durable intm film
		};

		private static string[] m_HDP5000_DEVMODE_FILM_STRINGS = new string[]
		{		
			"CLEAR_INTM"
			, "HOLO_INTM"
			, "DURABLE_INTM"
		};

		public enum HDPii_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_CLEAR_INTM		= 0,	// clear interm. film,
			FILM_TYPE_HOLO_INTM			= 1,	// holo interm. film
		};

		private static string[] m_HDPii_DEVMODE_FILM_STRINGS = new string[]
		{		
			"CLEAR_INTM"
			, "HOLO_INTM"
		};

		public enum HDPiiplus_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_CLEAR_INTM		= 0,	// clear interm. film,
			FILM_TYPE_HOLO_INTM			= 1,	// holo interm. film,
			FILM_TYPE_DURABLE_INTM		= 2		// durable intm film
		};

		private static string[] m_HDPiiplus_DEVMODE_FILM_STRINGS = new string[]
		{		
			"CLEAR_INTM"
			, "HOLO_INTM"
			, "DURABLE_INTM"		
		};

		public enum FCP2020_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_CLEAR_INTM		= 0,	//clear interm.film,
			FILM_TYPE_HOLO_INTM			= 1		//holo interm. film
		};

		private static string[] m_FCP2020_DEVMODE_FILM_STRINGS = new string[]
		{		
			"CLEAR_INTM"		
			, "HOLO_INTM"
		};

		public enum HDP8500_DEVMODE_FILM_TYPE : uint
		{
			FILM_TYPE_CLEAR_INTM		= 0,	// clear interm. film,
			FILM_TYPE_HOLO_INTM			= 1,	// holo interm. film,
			FILM_TYPE_DURABLE_INTM		= 2		// durable intm film
		};

		private static string[] m_HDP8500_DEVMODE_FILM_STRINGS = new string[]
		{					
			"CLEAR_INTM"		
			, "HOLO_INTM"
			, "DURABLE_INTM"
		};

		public static string ConvertFilmStringToIntString( string theFilmType )
		{
			int	nextFilmType;
			int	stringComparisonResult;

			for ( nextFilmType = 0; nextFilmType < m_GENERIC_DEVMODE_FILM_STRINGS.GetLength(0); nextFilmType++ )
			{
				stringComparisonResult = theFilmType.CompareTo( m_GENERIC_DEVMODE_FILM_STRINGS[nextFilmType] );

				if ( stringComparisonResult == 0 )  // if 0 then they are equal
				{
					return nextFilmType.ToString();
				}
			}

			return "0";
		}

		public static uint ConvertDevmodeUintToFilmUint( EmulatorModelType printerModel, uint devmodeFilmType )
		{
			string[] devmodeFilmStrings;
			switch( printerModel )
			{
				case EmulatorModelType.HDP5000:
					devmodeFilmStrings = m_HDP5000_DEVMODE_FILM_STRINGS;
					break;
				case EmulatorModelType.HDP8500:
					devmodeFilmStrings = m_HDP8500_DEVMODE_FILM_STRINGS;
					break;
				default:
					devmodeFilmStrings = m_HDP5000_DEVMODE_FILM_STRINGS;
					break;
			}

			String				devmodeFilmString;
			int					filmIdFound;
			uint				filmTypeEquivalent;

			filmIdFound = 0;
			devmodeFilmString	= devmodeFilmStrings[devmodeFilmType];

			foreach (string s in m_GENERIC_DEVMODE_FILM_STRINGS)
			{
				if (devmodeFilmString.CompareTo(s) == 0)  // if 0 then they are equal
				{
					filmTypeEquivalent = (uint)filmIdFound;
					return filmTypeEquivalent;
				}
				else
				{
					filmIdFound++;        
				}
			}

			return 0;							// NO_FILM
		}


		public static string ConvertDevmodeUintToDevmodeString( EmulatorModelType printerModel, uint devmodeFilm )
		{
			string[] devmodeFilmStrings;
			switch( printerModel )
			{
				case EmulatorModelType.HDP5000:
					devmodeFilmStrings	= m_HDP5000_DEVMODE_FILM_STRINGS;
					break;
				case EmulatorModelType.HDP8500:
					devmodeFilmStrings	= m_HDP8500_DEVMODE_FILM_STRINGS;
					break;
				default:
					devmodeFilmStrings	= m_HDP5000_DEVMODE_FILM_STRINGS;
					break;
			}
			return devmodeFilmStrings[devmodeFilm];
		}

		public static UInt32 ConvertFilmUintToDevmodeUint( EmulatorModelType printerModel, UInt32 filmType )
		{
			string[] devmodeFilmStrings;
			switch( printerModel )
			{
				case EmulatorModelType.HDP5000:
					devmodeFilmStrings	= m_HDP5000_DEVMODE_FILM_STRINGS;
					break;
				case EmulatorModelType.HDP8500:
					devmodeFilmStrings	= m_HDP8500_DEVMODE_FILM_STRINGS;
					break;
				default:
					devmodeFilmStrings	= m_HDP5000_DEVMODE_FILM_STRINGS;
					break;
			}

			String				genericFilmString;
			int					filmIdFound;
			UInt32				filmTypeEquivalent;

			filmIdFound			= 0;
			genericFilmString	= m_GENERIC_DEVMODE_FILM_STRINGS[filmType];

			foreach (string s in devmodeFilmStrings)
			{
				if( genericFilmString.CompareTo( s ) == 0 )  // if 0 then they are equal
				{
					filmTypeEquivalent = (UInt32)filmIdFound;
					return filmTypeEquivalent;
				}
				else
				{
					filmIdFound++;        
				}
			}

			return 0;
		}

	}
}
