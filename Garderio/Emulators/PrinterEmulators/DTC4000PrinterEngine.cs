/*
 * Emulates a card printer model by extending NeoPrinterEngine with static ribbon and film name
 * lists. The lists are shared by all instances through static properties. Its constructor only
 * seeds the job parser's available byte count once the base engine is set up.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;


namespace Garderio.Emulators.PrinterEmulators
{
    public class DTC4000PrinterEngine : NeoPrinterEngine, IPrinterEmulatorInternal
    {
        /// <summary>
        /// Eleven names, with the full-color entries first: five YMCKO-family ribbons, two of them
        /// fluorescing. The six single-panel ribbons follow.
        /// </summary>
        static string[] m_ribbonList = new string[]
			{
							
                "YMCKO - Full Color/Resin Black/Overlay",
                "YMCKO - Full Color - Half Panel",
                "YMCKOK - Full Color/2 Resin Black/Overlay",
                "YMCFKO - Secure Fluorescing Ribbon",
                "YMCFKOK - Secure Fluorescing Ribbon",
                
                "K - Standard Resin",
                "K - Premium Resin",
                "Colored Resin",
                "KO - Premium Resin/Overlay",
				"BO - Dye-Sub Black/Overlay",
                "NONE - Re-Writable"
                
			};

        /// <summary>
        /// Empty, not null, so callers enumerating FilmList get no items and no exception.
        /// </summary>
        static string[] m_filmList = new string[] { };

        public static string[] RibbonList { get { return m_ribbonList; } }
        public static string[] FilmList { get { return m_filmList; } }

        public DTC4000PrinterEngine(IPrinterInfoSourcePublic printerInformationSource, Int32 printerNumber) : base(printerInformationSource, printerNumber)
        {
            // The base constructor completes first, so this assignment wins over any value it set.
            m_dataProcessor.PrinterJobDataParser.BytesAvailable = DEFAULT_MEMORY_REMAINING;
            PrinterEngineTrace.TraceInfo("DTC4000PrinterEngine.Constructor: initializing state, etc.");
        }
    }

}
