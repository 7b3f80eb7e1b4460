/*
 * Emulates a card printer model on top of NeoPrinterEngine and publishes its ribbon and film names
 * as static lists. Callers can read these lists without building an engine. Each instance only
 * adds the parser's starting byte count to the base setup.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;


namespace Garderio.Emulators.PrinterEmulators
{
    public class DTC1000PrinterEngine : NeoPrinterEngine, IPrinterEmulatorInternal
    {
        /// <summary>
        /// Eleven names: the six single-panel ribbons first, then five full-color YMCKO-family
        /// ribbons, some of them half-panel.
        /// </summary>
        static string[] m_ribbonList = new string[]
			{
				"K - Standard Resin",
                "K - Premium Resin",
                "Colored Resin",
                "KO - Premium Resin/Overlay",
				"BO - Dye-Sub Black/Overlay",
                "NONE - Re-Writable",
                
                "YMCKO - Full Color/Resin Black/Overlay",
                "YMCKO - Full Color - Half Panel",
                "YMCKOK - Full Color/2 Resin Black/Overlay",
                "YMCKOK - Full Color/2 Resin Black/Overlay - Half Panel", 
                "YMCKOKO - Full Color/2 Resin Black/2 Overlay - Half Panel"
			};

        /// <summary>
        /// Empty rather than null, so FilmList can be enumerated with no null check.
        /// </summary>
        static string[] m_filmList = new string[] { };

        /// <summary>
        /// Hands out the static array itself, so every caller shares the same instance.
        /// </summary>
        public static string[] RibbonList { get { return m_ribbonList; } }
        public static string[] FilmList { get { return m_filmList; } }

        public DTC1000PrinterEngine(IPrinterInfoSourcePublic printerInformationSource, Int32 printerNumber) : base(printerInformationSource, printerNumber)
        {
            // Runs after the base constructor has finished, so it overrides any earlier byte count
            // on the parser.
            m_dataProcessor.PrinterJobDataParser.BytesAvailable = DEFAULT_MEMORY_REMAINING;
            PrinterEngineTrace.TraceInfo("DTC1000PrinterEngine.Constructor: initializing state, etc.");
        }
    }
}
