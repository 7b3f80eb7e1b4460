/*
 * Converts printer ribbon identifiers between each printer model's own DEVMODE numbering and one
 * generic numbering, using ribbon name strings as the shared key. Each model has a string array in
 * which a name's position is that model's DEVMODE ribbon value. In
 * m_GENERIC_DEVMODE_RIBBON_STRINGS, a name's position is its generic value. Each conversion picks
 * the model's array with a switch, then scans the other array for a name that CompareTo reports as
 * equal, returning the position it finds. A failed search yields 0 rather than an error. An index
 * past the end of a table throws IndexOutOfRangeException.
 */
using System;
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// A set of function used to parse ribbon information.  Seems a bit
	/// clunky but does the job.  Could be easily redone
	/// </summary>
	public static class RibbonConvertor
	{
		#region "DEVMODE ribbon definitions"

		/// <summary>
		/// Values count up from 0 in declaration order, and each member lines up by position with
		/// the same ribbon in m_C30e_DEVMODE_RIBBON_STRINGS, so RIBBON_TYPE_K_MET (6) matches
		/// "MONO_METAL" at index 6; keep the enum and array in step when editing either.
		/// </summary>
		public enum C30e_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_K_MET,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
		}

		/// <summary>
		/// Mono ribbons come first here, so RIBBON_TYPE_YMCKO is 6, matching "YMCKO" at index 6 of
		/// m_C50_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum C50_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_K_STD = 0,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			// Color/thermal transfercolor
			RIBBON_TYPE_YMCKO,
			RIBBON_TYPE_YMCKO_HALF,
		}

		/// <summary>
		/// Same six values, in the same order, as m_DTC1000M_DEVMODE_RIBBON_STRINGS, where
		/// RIBBON_TYPE_NONE (5) lines up with "NO_RIBBON".
		/// </summary>
		public enum DTC1000M_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_K_STD = 0,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
		}

		public enum DTC1000Me_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_K_STD = 0,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
		}

		/// <summary>
		/// Extends the six mono values with colour types from 6 to 10, matching
		/// m_DTC1000_DEVMODE_RIBBON_STRINGS position for position.
		/// </summary>
		public enum DTC1000_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_K_STD = 0,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			// Color/thermal transfer
			RIBBON_TYPE_YMCKO,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCKOK_HALF,
			RIBBON_TYPE_YMCKOKO_HALF,


		}

		public enum DTC1250e_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_K_STD = 0,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			// Color/thermal transfer
			RIBBON_TYPE_YMCKO,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCKOK_HALF,
			RIBBON_TYPE_YMCKOKO_HALF,
		}

		/// <summary>
		/// The two half-panel types sit after RIBBON_TYPE_NONE at 11 and 12, as they do in
		/// m_DTC4000_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum DTC4000_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCFKO,
			RIBBON_TYPE_YMCFKOK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			RIBBON_TYPE_YMCKOK_HALF,
			RIBBON_TYPE_YMCKOKO_HALF,
		}

		/// <summary>
		/// RIBBON_TYPE_YMCKK at 3 shifts every later value up by one compared with the DTC4000
		/// list, so RIBBON_TYPE_NONE is 11 here but 10 there.
		/// </summary>
		public enum DTC4500_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCFKO,
			RIBBON_TYPE_YMCFKOK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			RIBBON_TYPE_YMCKOK_HALF,
			RIBBON_TYPE_YMCKOKO_HALF,
		}

		public enum DTC4250e_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCFKO,
			RIBBON_TYPE_YMCFKOK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			RIBBON_TYPE_YMCKOK_HALF,
			RIBBON_TYPE_YMCKOKO_HALF,
		}

		public enum DTC4500e_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCFKO,
			RIBBON_TYPE_YMCFKOK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			RIBBON_TYPE_NONE,
			RIBBON_TYPE_YMCKOK_HALF,
			RIBBON_TYPE_YMCKOKO_HALF,
		}

		/// <summary>
		/// RIBBON_TYPE_NONE is last (11), after the colour transfer types, matching
		/// m_DTC400_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum DTC400_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKO_HALF,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_K_MET,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_BO,
			// Color transfer
			RIBBON_TYPE_YMCFKO,
			RIBBON_TYPE_YMCFKOK,
			RIBBON_TYPE_NONE,
		}

		/// <summary>
		/// This list has no RIBBON_TYPE_NONE or RIBBON_TYPE_BO; its eleven values match
		/// m_DTC550_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum DTC550_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMCKO = 0,
			RIBBON_TYPE_YMCKOK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_K_STD,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_K_CLR,
			RIBBON_TYPE_K_MET,
			RIBBON_TYPE_KO,
			RIBBON_TYPE_YMCFKO,
			RIBBON_TYPE_YMCFKOK,
			RIBBON_TYPE_YMCFKK,
		}

		/// <summary>
		/// These seven values start from RIBBON_TYPE_YMC and match m_FCP2020_DEVMODE_RIBBON_STRINGS
		/// by position.
		/// </summary>
		public enum FCP2020_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMC = 0,
			RIBBON_TYPE_YMCK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCKH,
			RIBBON_TYPE_YMCI,
			RIBBON_TYPE_YMCKI,
			RIBBON_TYPE_YMCKIKI,
		}

		/// <summary>
		/// RIBBON_TYPE_K_PRM (4) corresponds to "MONO_KPREMIUM" at index 4 of
		/// m_HDP5000_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum HDP5000_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMC = 0,
			RIBBON_TYPE_YMCK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCKH,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_YMCFK,
			RIBBON_TYPE_YMCKI,
			RIBBON_TYPE_YMCK_HALF,
			RIBBON_TYPE_YMCKK_HALF,
			RIBBON_TYPE_YMCKIKI,
			RIBBON_TYPE_YMCIKH,
		}

		/// <summary>
		/// These four values match m_HDP600_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum HDP600_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMC = 0,
			RIBBON_TYPE_YMCK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCKH,
		}

		public enum HDP8500_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMC = 0,
			RIBBON_TYPE_YMCK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCKH,
			RIBBON_TYPE_K_PRM,
			RIBBON_TYPE_YMCFK,
			RIBBON_TYPE_YMCKI,
			RIBBON_TYPE_YMCK_HALF,
			RIBBON_TYPE_YMCKK_HALF,
		}

		/// <summary>
		/// RIBBON_TYPE_K_PRM is last here (6), unlike HDP5000 where it is 4.
		/// </summary>
		public enum HDPii_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMC = 0,
			RIBBON_TYPE_YMCK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCKH,
			RIBBON_TYPE_YMCKI,
			RIBBON_TYPE_YMCKIKI,
			RIBBON_TYPE_K_PRM,
		}

		/// <summary>
		/// RIBBON_TYPE_K_PRM is last here too (10), and the order matches
		/// m_HDPiiplus_DEVMODE_RIBBON_STRINGS.
		/// </summary>
		public enum HDPiiplus_DEVMODE_RIBBON_TYPE : uint
		{
			RIBBON_TYPE_YMC = 0,
			RIBBON_TYPE_YMCK,
			RIBBON_TYPE_YMCKK,
			RIBBON_TYPE_YMCKH,
			RIBBON_TYPE_YMCKI,
			RIBBON_TYPE_YMCFK,
			RIBBON_TYPE_YMCIKH,
			RIBBON_TYPE_YMCKIKI,
			RIBBON_TYPE_YMCK_HALF,
			RIBBON_TYPE_YMCKK_HALF,
			RIBBON_TYPE_K_PRM,
		}

		// Generic DEVMODE ribbon list that can support them all
		// and is also used by new GetPrinterData DEVMODE calls
		public static string[] m_GENERIC_DEVMODE_RIBBON_STRINGS = 
		{
			"NO_RIBBON",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"MONO_METAL",
			"KO",
			"YMCKK",
			"YMCKO",
			"YMCKOK",
			"BO",
			"YMC",
			"YMCKH",
			"YMCBO",
			"YMCKO_HALF",
			"YMCI",
			"YMCKI",
			"YMCKIKI",
			"",
			"YMCK",
			"YMCFKO",
			"YMCFKOK",
			"YMCFK",
			"YMCFKK",
			"YMCK_HALF",
			"YMCKK_HALF",
			"YMCIKH",
			"DURABLE_YMCKI",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};

		// region string list
		private static string[] m_cRibbonGrade = { "PER","PRO" };
		private static string[] m_cRibbonMaterial = { "PAN", "RES" };

		// Generic enum that can represent all the DEVMODE_RIBBON_TYPE enums for the printers
		enum GENERIC_DEVMODE_RIBBON_TYPE
		{
			/// <summary>
			/// Each value equals the position of the matching name in
			/// m_GENERIC_DEVMODE_RIBBON_STRINGS; for example, eYMCKO = 7 and "YMCKO" is at index 7.
			/// </summary>
			eNO_RIBBON					= 0,
			eMONO_KSTD					= 1,
			eMONO_KPREMIUM				= 2,
			eMONO_COLOR					= 3,
			eMONO_METAL					= 4,
			eKO							= 5,
			eYMCKK						= 6,	// AKA HDP6600
			eYMCKO						= 7,
			eYMCKOK						= 8,
			eBO							= 9,
			eYMC						= 10,
			eYMCKH						= 11,
			eYMCBO						= 12,
			eYMCKO_HALF					= 13,
			eYMCI						= 14,
			eYMCKI						= 15,
			eYMCKIKI					= 16,
			/// <summary>
			/// Value 17 is skipped, matching the empty string at index 17 of the generic string
			/// list, so the values from here onward still equal their string positions.
			/// </summary>
			eYMCK						= 18,
			eYMCFKO						= 19,
			eYMCFKOK					= 20,
			eYMCFK						= 21,
			eYMCFKK						= 22,
			eYMCK_HALF					= 23,
			eYMCKK_HALF					= 24,
			eYMCIKH						= 25,
			eDURABLE_YMCKI				= 26,
			eYMCKOK_HALF				= 27,
			eYMCKOKO_HALF				= 28,

			/// <summary>
			/// Values from 29 upward have no entry in the generic string list; that list ends at
			/// index 28.
			/// </summary>
			eRIBBON_GRADE_INVALID		= 29,
			eRIBBON_REGION_INVALID		= 30,
			eRIBBON_TYPE_INVALID		= 31,
			eRIBBON_TYPE_UNAVAIL		= 32,
			eENDTYPES					= 33		// dummy sentinel value indicating end of the list
		}

		// DTC400
		static string[] m_DTC400_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"MONO_METAL",
			"KO",
			"BO",
			"YMCFKO",
			"YMCFKOK",
			"NO_RIBBON",
		};

		// C30e
		static string[] m_C30e_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"MONO_METAL",
			"KO",
			"BO",
			"NO_RIBBON",
		};

		// DT550
		static string[] m_DTC550_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKOK",
			"YMCKK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"MONO_METAL",
			"KO",
			"YMCFKO",
			"YMCFKOK",
			"YMCFKK",
		};

		// HDP600
		static string[] m_HDP600_DEVMODE_RIBBON_STRINGS = 
		{
			"YMC",
			"YMCK",
			"YMCKK",
			"YMCKH",
		};

		// HDP5000
		static string[] m_HDP5000_DEVMODE_RIBBON_STRINGS = 
		{
			"YMC",
			"YMCK",
			"YMCKK",
			"YMCKH",
			"MONO_KPREMIUM",
			"YMCFK",
			"YMCKI",
			"YMCK_HALF",
			"YMCKK_HALF",
			"YMCKIKI",
			"YMCIKH",
		};

		// HDPii
		static string[] m_HDPii_DEVMODE_RIBBON_STRINGS = 
		{
			"YMC",
			"YMCK",
			"YMCKK",
			"YMCKH",
			"YMCKI",
			"YMCKIKI",
			"MONO_KPREMIUM",
		};

		// HDPiiplus
		static string[] m_HDPiiplus_DEVMODE_RIBBON_STRINGS = 
		{
			"YMC",
			"YMCK",
			"YMCKK",
			"YMCKH",
			"YMCKI",
			"YMCFK",
			"YMCIKH",
			"YMCKIKI",
			"YMCK_HALF",
			"YMCKK_HALF",
			"MONO_KPREMIUM",
		};

		// FCP2020
		static string[] m_FCP2020_DEVMODE_RIBBON_STRINGS = 
		{
			"YMC",
			"YMCK",
			"YMCKK",
			"YMCKH",
			"YMCI",
			"YMCKI",
			"YMCKIKI",
		};

		// DTC1000M
		static string[] m_DTC1000M_DEVMODE_RIBBON_STRINGS = 
		{
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
		};

		// DTC1000
		static string[] m_DTC1000_DEVMODE_RIBBON_STRINGS = 
		{
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};

		// DTC4000
		static string[] m_DTC4000_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"YMCFKO",
			"YMCFKOK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};

		// DTC4500
		static string[] m_DTC4500_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"YMCKK",
			"YMCFKO",
			"YMCFKOK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};

		// DTC1000Me
		static string[] m_DTC1000Me_DEVMODE_RIBBON_STRINGS = 
		{
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
		};

		// C50
		static string[] m_C50_DEVMODE_RIBBON_STRINGS = 
		{
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKO",
			"YMCKO_HALF",
		};

		// DTC1250e
		static string[] m_DTC1250e_DEVMODE_RIBBON_STRINGS = 
		{
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};
		
		// DTC4250e
		static string[] m_DTC4250e_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"YMCFKO",
			"YMCFKOK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};

		// DTC4500e
		static string[] m_DTC4500e_DEVMODE_RIBBON_STRINGS = 
		{
			"YMCKO",
			"YMCKO_HALF",
			"YMCKOK",
			"YMCKK",
			"YMCFKO",
			"YMCFKOK",
			"MONO_KSTD",
			"MONO_KPREMIUM",
			"MONO_COLOR",
			"KO",
			"BO",
			"NO_RIBBON",
			"YMCKOK_HALF",
			"YMCKOKO_HALF",
		};

		// HDP8500
		static string[] m_HDP8500_DEVMODE_RIBBON_STRINGS = 
		{
			"YMC",
			"YMCK",
			"YMCKK",
			"YMCKH",
			"MONO_KPREMIUM",
			"YMCFK",
			"YMCKI",
			"YMCK_HALF",
			"YMCKK_HALF",
		};
		#endregion

		/// <summary>
		/// Returns the decimal text of theRibbonType's position in the generic list; for example,
		/// "YMCKOK" gives "8". An unknown name gives "0", which is also the result for "NO_RIBBON",
		/// so the two cases look the same to a caller. A null argument throws
		/// NullReferenceException at the CompareTo call.
		/// </summary>
		public static string ConvertRibbonStringToIntString(string theRibbonType)
		{
			// GetLength(0) on this one-dimensional array is its Length, so the loop visits indexes
			// 0 to 28.
			for (int i = 0; i < (int)(m_GENERIC_DEVMODE_RIBBON_STRINGS.GetLength(0)); i++)
			{
				// look for the ribbon type in the list in the DEVMODE data components list
				// if found then it the index in the returned array
				int index = theRibbonType.CompareTo(m_GENERIC_DEVMODE_RIBBON_STRINGS[i]);
				// string.CompareTo uses a culture-sensitive comparison under the current culture,
				// and returns 0 only when the two strings sort as equal.
				if (index == 0)
				{
					// Yuch turn it into a string
					return i.ToString();
				}
			}
			
			// The fallback needed when the loop finds no match.
			return "0";
		}

		/// <summary>
		/// Maps a model's DEVMODE ribbon value to the generic value by way of the ribbon name. For
		/// example, for DTC4500 value 3, the model table gives "YMCKK", which sits at generic index
		/// 6, so the method returns 6. A value at or past the model table's length throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static uint ConvertDevmodeUintToRibbonUint(EmulatorModelType printerModel, uint devmodeRibbonType)
		{
			string[] arrayDevmodeRibbons;
			switch (printerModel)
			{
				case EmulatorModelType.HDP5000:
					arrayDevmodeRibbons = m_HDP5000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000M:
					arrayDevmodeRibbons = m_DTC1000M_DEVMODE_RIBBON_STRINGS;
					break;
                case EmulatorModelType.DTC1000:
					arrayDevmodeRibbons = m_DTC1000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4000:
					arrayDevmodeRibbons = m_DTC4000_DEVMODE_RIBBON_STRINGS;
					break;
                case EmulatorModelType.DTC4500:
					arrayDevmodeRibbons = m_DTC4500_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000Me:
					arrayDevmodeRibbons = m_DTC1000Me_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.C50:
					arrayDevmodeRibbons = m_C50_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1250e:
					arrayDevmodeRibbons = m_DTC1250e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4250e:
					arrayDevmodeRibbons = m_DTC4250e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4500e:
					arrayDevmodeRibbons = m_DTC4500e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.HDP8500:
					arrayDevmodeRibbons = m_HDP8500_DEVMODE_RIBBON_STRINGS;
					break;
				// Any model without its own case is read through the HDP5000 table, so its values
				// are taken in HDP5000 order.
				default:
					arrayDevmodeRibbons = m_HDP5000_DEVMODE_RIBBON_STRINGS;
					break;
			}

			uint genericIndex = 0;
			// A uint can index a C# array directly; an out-of-range value throws here before the
			// search starts.
			string devmodeRibbonString = arrayDevmodeRibbons[devmodeRibbonType];			
			foreach (string genericString in m_GENERIC_DEVMODE_RIBBON_STRINGS)
			{
				if (devmodeRibbonString.CompareTo(genericString) == 0)
				{
					return genericIndex;
				}
				genericIndex++;
			}
			// Every name in the model tables shown also appears in the generic list, so this
			// return is reached only if a table holds a name the generic list lacks. The 0 it
			// returns is the generic value for "NO_RIBBON".
			return 0;
		}

		// Whoa this COULD be a simple array index lookup but the DEVMODE ribbon types are NOT intuitive since
		// each printer has their own unique list.
		public static string ConvertDevmodeUintToDevmodeString(EmulatorModelType printerModel, uint devmodeRibbon)
		{
			// Selects the same per-model table as the two sibling conversions, with the same
			// HDP5000 default, then returns the name stored at the DEVMODE value's position.
			string[] arrayDevmodeRibbons;
			switch (printerModel)
			{
				case EmulatorModelType.HDP5000:
					arrayDevmodeRibbons = m_HDP5000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000M:
					arrayDevmodeRibbons = m_DTC1000M_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000:
					arrayDevmodeRibbons = m_DTC1000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4000:
					arrayDevmodeRibbons = m_DTC4000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4500:
					arrayDevmodeRibbons = m_DTC4500_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000Me:
					arrayDevmodeRibbons = m_DTC1000Me_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.C50:
					arrayDevmodeRibbons = m_C50_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1250e:
					arrayDevmodeRibbons = m_DTC1250e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4250e:
					arrayDevmodeRibbons = m_DTC4250e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4500e:
					arrayDevmodeRibbons = m_DTC4500e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.HDP8500:
					arrayDevmodeRibbons = m_HDP8500_DEVMODE_RIBBON_STRINGS;
					break;
				default:
					arrayDevmodeRibbons = m_HDP5000_DEVMODE_RIBBON_STRINGS;
					break;
			}

			// For example, C50 with value 6 returns "YMCKO". The value is not range-checked, so 8
			// or more for C50 throws IndexOutOfRangeException.
			return arrayDevmodeRibbons[devmodeRibbon];
		}
	

		/// <summary>
		/// The reverse of ConvertDevmodeUintToRibbonUint: it looks up the generic name, then finds
		/// that name's position in the model table. For example, DTC1000 with generic 7 ("YMCKO")
		/// returns 6, because "YMCKO" is the seventh entry of m_DTC1000_DEVMODE_RIBBON_STRINGS. A
		/// ribbonType of 29 or more throws IndexOutOfRangeException when the generic name is read.
		/// </summary>
		public static uint ConvertRibbonUintToDevmodeUint(EmulatorModelType printerModel, uint ribbonType)
		{
			string[] arrayDevmodeRibbons;

			switch (printerModel)
			{
				case EmulatorModelType.HDP5000:
					arrayDevmodeRibbons = m_HDP5000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000M:
					arrayDevmodeRibbons = m_DTC1000M_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000:
					arrayDevmodeRibbons = m_DTC1000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4000:
					arrayDevmodeRibbons = m_DTC4000_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4500:
					arrayDevmodeRibbons = m_DTC4500_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1000Me:
					arrayDevmodeRibbons = m_DTC1000Me_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.C50:
					arrayDevmodeRibbons = m_C50_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC1250e:
					arrayDevmodeRibbons = m_DTC1250e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4250e:
					arrayDevmodeRibbons = m_DTC4250e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.DTC4500e:
					arrayDevmodeRibbons = m_DTC4500e_DEVMODE_RIBBON_STRINGS;
					break;
				case EmulatorModelType.HDP8500:
					arrayDevmodeRibbons = m_HDP8500_DEVMODE_RIBBON_STRINGS;
					break;
				default:
					arrayDevmodeRibbons = m_HDP5000_DEVMODE_RIBBON_STRINGS;
					break;
			}

			// retVal counts the model-table entries already passed, so on a match it equals that
			// entry's DEVMODE value.
			uint retVal = 0;

			// copies for readability
			string temp = m_GENERIC_DEVMODE_RIBBON_STRINGS[ribbonType];

			// The ribbon type is found by matching the index of our
			// global list with a devmode list

			// iterate thru the list of devmode list entries
			foreach (string devmodeRevString in arrayDevmodeRibbons)
			{
				// look for a match to the printer's ribbon type from our generic set of ribbon
				// strings
				if (temp.CompareTo(devmodeRevString) == 0)
				{
					// The first match wins. No model table shown lists the same name twice, so
					// there is only one possible match.
					return retVal;
				}

				// Advancing after the comparison keeps retVal zero-based, so a match on the first
				// entry returns 0.
				retVal++;
			}
			// A generic ribbon the model does not list also yields 0, which is a real ribbon in
			// every model table. For example, for DTC4000, 0 means "YMCKO"; for HDP5000, 0 means
			// "YMC". Generic 7 for HDP5000 therefore comes back as 0, the same as a true "YMC"
			// match.
			return 0;
		}
	}
}
