using System;
using System.Linq;

using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
	public class HDP5000PrinterEngine : CUtopiaPrinterEngine
	{
		#region CONSTANTS
		// Ribbon List, in device-setting order: the HDP8500's ribbons and two more
		private static string[] m_ribbonList = HDP8500PrinterEngine.RibbonList.Concat(new string[] { "YMCKIKI", "YMCIKH" }).ToArray();

		// Film List
		private static string[] m_filmList = HDP8500PrinterEngine.FilmList;

		// LAM List
		private static string[] m_lamList = HDP8500PrinterEngine.LamList;
		#endregion

		#region Constructor
		public HDP5000PrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber)
			: base(printerInformationSource, printerNumber)
		{
			PrinterEngineTrace.TraceInfo("HDP5000PrinterEngine.Constructor: initializing state, etc.");
			m_dataProcessor.PrinterJobDataParser = new ArmstrongJobDataParser();
			m_dataProcessor.PrinterJobDataParser.BytesAvailable = DEFAULT_MEMORY_REMAINING;
		}
		#endregion

		#region Properties
		public static string[] RibbonList { get { return m_ribbonList; } }
		public static string[] FilmList { get { return m_filmList; } }
		public static string[] LamList { get { return m_lamList; } }
		#endregion
	}
}
