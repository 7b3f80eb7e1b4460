/*
 * Provides a printer engine built on R3PrinterEngine that sets its parser's available memory
 * figure, publishes fixed ribbon, film and laminate name lists, and answers Armstrong utility
 * commands. The constructor lets the base finish first and then overwrites BytesAvailable. The
 * command handler acts on a single instruction and returns NoResponse for the rest.
 */
using System;
using Garderio.Emulators;
using Garderio.Emulators.PrinterEmulators;

namespace Garderio.Emulators.PrinterEmulators
{
	public class HDP8500PrinterEngine : R3PrinterEngine
	{
		#region HDP8500 Definition

		#region CONSTANTS
		/// <summary>
		/// Starting byte count given to the job data parser in the constructor.
		/// </summary>
		private static int DEFAULT_MEMORY_REMAINING = 6300000;

		// Ribbon List
		private static string[] m_ribbonList = new string[] 
			{
				"YMC - Full Color", 
				"YMCK - Full Color/Resin Black", 
				"YMCKK - Full Color/2 Resin Black", 
				"YMCKH - Full Color/Resin Black/Heat Seal",
				"K - Premium Resin",
				"YMCFK - Full Color/UV Fluorescing/Resin Black",
				"YMCKI - Full Color/2 Resin Black/2 Heat Seal",
				"YMCK - Full Color - Half Panel",
				"YMCKK - Full Color - Half Panel"
			};

		// Film List
		private static string[] m_filmList = new string[] 
			{
				"Clear",
				"Holographic",
				"Durable"
				};

		// LAM List
		private static string[] m_lamList = new string[]
			{
				"Clear Film Laminate",
				"0.6 PolyGuard",
				"1.0 PolyGuard",
				"PolyGuard Alternating Patch",
				"Registered Film Lamination",
				"Holographic Film Lamination"
			};
		
		#endregion

		#region INSTRUCTIONS

		/// <summary>
		/// Values are compared with a utility command's CommandInstruction, but the handler below
		/// acts only on LIST_DISPLAY_LANGUAGES.
		/// </summary>
		public enum ArmstrongInstruction : uint  // Armstrong instructions
		{
			PUT_PRINTER_TO_SLEEP = 0x00000000,
			WAKE_PRINTER_UP_WITH_REBOOT = 0x00000001,
			CALIBRATE_FILM_SENSOR = 0x00000002,
			CALIBRATE_TRANSFER_FILM_SENSOR = 0x00000003,
			CALIBRATE_FILM_AND_PRINT_SENSORS = 0x00000004,
			WAKE_PRINTER_UP_NO_REBOOT = 0x00000005,

			TOGGLE_LCD_INFO_MESSAGES = 0x00000006,

			CHOOSE_DISPLAY_LANG = 0x00000007,
			CLEAN_PRINTER = 0x00000008,
			LIST_DISPLAY_LANGUAGES = 0x00000009,
			HEATER_TO_LOW_POWER = 0x0000000A,
			QUEUE_FILM = 0x0000000B,
		}
		#endregion

		#endregion

		#region Constructor

		public HDP8500PrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber)
			: base (printerInformationSource, printerNumber)
		{
			PrinterEngineTrace.TraceInfo( "HDP8500PrinterEngine.Constructor: initializing state, etc." );
			// The base constructor has already run, so this replaces any BytesAvailable value set
			// during base initialization.
			m_dataProcessor.PrinterJobDataParser.BytesAvailable		= DEFAULT_MEMORY_REMAINING;

		} 
		#endregion

		#region Properties

		/// <summary>
		/// Hands out the shared static array itself, so a caller that changes an element changes it
		/// for every other caller; FilmList and LamList behave the same way.
		/// </summary>
		public static string[] RibbonList
		{
			get
			{
				return HDP8500PrinterEngine.m_ribbonList;
			}
		}

		public static string[] FilmList
		{
			get
			{
				return HDP8500PrinterEngine.m_filmList;
			}
		}

		public static string[] LamList
		{
			get
			{
				return HDP8500PrinterEngine.m_lamList;
			}
		}

		#endregion

		/// <summary>
		/// Example: instruction 0x9 returns ReadLanguagesAvailable, while 0x0 (sleep) or 0xB (queue
		/// film) falls through to the unknown-command trace and returns NoResponse.
		/// </summary>
		internal override PrinterResponseRequest ArmstrongUtilityCommand(CUtopiaPrinterEngine.UtilityCommandMessage  utilityCommandMessage)
		{
			// Kept as the result for every instruction that is not matched below.
			PrinterResponseRequest printerResponseArmstrong = PrinterResponseRequest.NoResponse;
			UInt32 armstrongUtilityCommand = utilityCommandMessage.CommandInstruction;

			if (armstrongUtilityCommand == (UInt32) ArmstrongInstruction.LIST_DISPLAY_LANGUAGES)
			{
				printerResponseArmstrong = PrinterResponseRequest.ReadLanguagesAvailable;
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.ParseUtilityCommand: Armstrong - list display languages");
			}
			else
			{
				PrinterEngineTrace.TraceInfo("HDP8500PrinterEngine.ParseUtilityCommand: (UNKNOWN ARMSTRONG COMMAND)");
			}

			return printerResponseArmstrong;
		}
	}
}
