/*
 * Converts lamination types between a generic number and a per-model device-mode number by going
 * through the lamination names. Each conversion looks up a name in one table and returns its
 * position in the other. The generic table sets the generic numbering. The model table is picked
 * by EmulatorModelType, and any model the switch does not name uses the HDP5000 table. A name with
 * no match falls back to 0, which is "CLEAR" in both tables.
 */
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrinterEmulators
{
	public static class LaminationConvertor
	{
		/// <summary>
		/// Values 0 to 7 line up with the positions in m_GENERIC_DEVMODE_LAMINATION_STRINGS, so
		/// eLAM_REG_FILM (6) is "REGFILM".
		/// </summary>
		private enum GENERIC_DEVMODE_LAMINATION_TYPE : int
		{
			eNO_LAM			= -1,
			eLAM_FILM		= 0,
			eLAM_1			= 1,
			eLAM_2			= 2,
			eLAM_06_POLYGUARD = 3,
			eLAM_10_POLYGUARD = 4,
			eLAM_ALT_PATCH	= 5,
			eLAM_REG_FILM	= 6,
			eLAM_HOLO_FILM	= 7,
			eENDLAMTYPES      // max lam
		}

		public enum DTC4500_DEVMODE_LAMINATION_TYPE : uint
		{
			LAMINATION_TYPE_FILM			= 0,
			LAMINATION_TYPE_CHIP_06			= 1,
			LAMINATION_TYPE_CHIP_10			= 2,
			LAMINATION_TYPE_CHIP_10_FH		= 3,
			LAMINATION_TYPE_REG_FILM		= 4,
			LAMINATION_TYPE_HOLOGRAM		= 5,
			LAMINATION_TYPE_NONE				= 6
		} 

		public enum DTC4500e_DEVMODE_LAMINATION_TYPE : uint
		{
			LAMINATION_TYPE_FILM			= 0,
			LAMINATION_TYPE_CHIP_06			= 1,
			LAMINATION_TYPE_CHIP_10			= 2,
			LAMINATION_TYPE_CHIP_10_FH		= 3,
			LAMINATION_TYPE_REG_FILM		= 4,
			LAMINATION_TYPE_HOLOGRAM		= 5,
			LAMINATION_TYPE_NONE				= 6
		} 

		public enum HDP5000_DEVMODE_LAMINATION_TYPE : uint
		{
			LAMINATION_TYPE_FILM			= 0,
			LAMINATION_TYPE_CHIP_06			= 1,
			LAMINATION_TYPE_CHIP_10			= 2,
			LAMINATION_TYPE_CHIP_10_FH		= 3,
			LAMINATION_TYPE_REG_FILM		= 4,
			LAMINATION_TYPE_HOLOGRAM		= 5,
			LAMINATION_TYPE_NONE				= 6
		} 

		public enum HDP8500_DEVMODE_LAMINATION_TYPE : uint
		{
			LAMINATION_TYPE_FILM			= 0,
			LAMINATION_TYPE_CHIP_06			= 1,
			LAMINATION_TYPE_CHIP_10			= 2,
			LAMINATION_TYPE_CHIP_10_FH		= 3,
			LAMINATION_TYPE_REG_FILM		= 4,
			LAMINATION_TYPE_HOLOGRAM		= 5,
			LAMINATION_TYPE_NONE				= 6
		}

		/// <summary>
		/// The position of a name here is the generic lamination number used by every conversion
		/// method.
		/// </summary>
		public static string[] m_GENERIC_DEVMODE_LAMINATION_STRINGS = {
			"CLEAR", 
			"LAM1",
			"LAM2",
			"06POLY",
			"10POLY",
			"ALTPATCH",
			"REGFILM",
			"HOLOFILM"};

		/// <summary>
		/// A position here is the device-mode number for this model. "NONE" has no generic entry,
		/// so converting it to a generic number gives 0.
		/// </summary>
		private static string[] m_DTC4500_DEVMODE_LAMINATION_STRINGS = {
			"CLEAR",
			"06POLY",
			"10POLY",
			"ALTPATCH",
			"REGFILM",
			"HOLOFILM",
			"NONE"};

		private static string[] m_DTC4500e_DEVMODE_LAMINATION_STRINGS = {
			"CLEAR",
			"06POLY",
			"10POLY",
			"ALTPATCH",
			"REGFILM",
			"HOLOFILM"};

		private static string[] m_HDP5000_DEVMODE_LAMINATION_STRINGS = {
			"CLEAR",
			"06POLY",
			"10POLY",
			"ALTPATCH",
			"REGFILM",
			"HOLOFILM",
			"NONE"};

		private static string[] m_HDP8500_DEVMODE_LAMINATION_STRINGS = {
			"CLEAR",
			"06POLY",
			"10POLY",
			"ALTPATCH",
			"REGFILM",
			"HOLOFILM",
			"NONE"};

		/// <summary>
		/// Scans the generic table with culture-sensitive CompareTo and returns the matching
		/// position as text, so "REGFILM" gives "6" and an unknown name gives "0". A null argument
		/// throws.
		/// </summary>
		public static string ConvertLaminationStringToIntString(string theLaminationType)
		{
			int i;
			for (i=0; i<m_GENERIC_DEVMODE_LAMINATION_STRINGS.GetLength(0); i++)
			{
				if (theLaminationType.CompareTo(m_GENERIC_DEVMODE_LAMINATION_STRINGS[i]) == 0)
				{
					return i.ToString();
				}
			}

			return "0"; // default to clear
		}

		/// <summary>
		/// The device-mode number indexes the model table directly, and a value past its end
		/// throws. For example, HDP8500 value 4 is "REGFILM", which is generic 6, and value 6 is
		/// "NONE", which falls through to 0.
		/// </summary>
		public static uint ConvertDevmodeUintToLaminationUint(EmulatorModelType printerModel, uint devmodeLamType)
		{
			string[] devmodeStringsToUse;
			switch(printerModel)
			{
				case EmulatorModelType.HDP5000:
					devmodeStringsToUse = m_HDP5000_DEVMODE_LAMINATION_STRINGS;
					break;

				case EmulatorModelType.DTC4500:
					devmodeStringsToUse = m_DTC4500_DEVMODE_LAMINATION_STRINGS;
					break;

				case EmulatorModelType.HDP8500:
					devmodeStringsToUse = m_HDP8500_DEVMODE_LAMINATION_STRINGS;
					break;

				default:
					devmodeStringsToUse = m_HDP5000_DEVMODE_LAMINATION_STRINGS;
					break;
			}

			uint genericIndex = 0;
			string devmodeLamString = devmodeStringsToUse[devmodeLamType];
			foreach (string genericString in m_GENERIC_DEVMODE_LAMINATION_STRINGS)
			{
				if (devmodeLamString.CompareTo(genericString) == 0)
				{
					return genericIndex;
				}

				genericIndex++;
			}

			return 0;
		}

		/// <summary>
		/// There is no range check, so a number at or past the table length throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static string ConvertDevmodeUintToDevmodeString(EmulatorModelType printerModel, uint devmodeLamination)
		{
			string[] devmodeStringsToUse;
			switch(printerModel)
			{
				case EmulatorModelType.HDP5000:
					devmodeStringsToUse = m_HDP5000_DEVMODE_LAMINATION_STRINGS;
					break;

				case EmulatorModelType.DTC4500:
					devmodeStringsToUse = m_DTC4500_DEVMODE_LAMINATION_STRINGS;
					break;

				case EmulatorModelType.HDP8500:
					devmodeStringsToUse = m_HDP8500_DEVMODE_LAMINATION_STRINGS;
					break;

				default:
					devmodeStringsToUse = m_HDP5000_DEVMODE_LAMINATION_STRINGS;
					break;
			}

			return devmodeStringsToUse[devmodeLamination];
		}

		/// <summary>
		/// Works the reverse way of ConvertDevmodeUintToLaminationUint. The counter below counts
		/// positions in the model table, so generic 4 ("10POLY") gives HDP5000 value 2. Generic 1
		/// ("LAM1") is in no model table and gives 0.
		/// </summary>
		public static uint ConvertLaminationUintToDevmodeUint(EmulatorModelType printerModel, uint laminationType)
		{
			string[] devmodeStringsToUse;
			switch(printerModel)
			{
				case EmulatorModelType.HDP5000:
					devmodeStringsToUse = m_HDP5000_DEVMODE_LAMINATION_STRINGS;
					break;

				case EmulatorModelType.DTC4500:
					devmodeStringsToUse = m_DTC4500_DEVMODE_LAMINATION_STRINGS;
					break;

				case EmulatorModelType.HDP8500:
					devmodeStringsToUse = m_HDP8500_DEVMODE_LAMINATION_STRINGS;
					break;

				default:
					devmodeStringsToUse = m_HDP5000_DEVMODE_LAMINATION_STRINGS;
					break;
			}

			uint genericIndex = 0;
			string LamString = m_GENERIC_DEVMODE_LAMINATION_STRINGS[laminationType];
			foreach (string devmodeString in devmodeStringsToUse)
			{
				if (LamString.CompareTo(devmodeString) == 0)
				{
					return genericIndex;
				}

				genericIndex++;
			}

			return 0;
		}
	}
}
