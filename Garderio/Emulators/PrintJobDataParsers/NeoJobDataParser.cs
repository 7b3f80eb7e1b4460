using System;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class NeoJobDataParser : UtopiaJobDataParser, IPrinterJobDataParserPublic, IDisposable
	{
		#region Constructors and Destructors

		public NeoJobDataParser() : base()
		{
			m_printHeadStartLeft = 128;
			m_printHeadStartRight = 7;
			m_linesPerPage = 1009;
		}

		#endregion

		/// <summary> Converts the tof offset to lines. </summary>
		/// <remarks> each line of Y,M,C requires 21948 bytes.  to make 29496, or 3 lines, overlap is 27 bytes </remarks>
		/// <returns> The given data converted to a int. </returns>
		internal override int ConvertTOFOffsetToLines(UtopiaJobDataParser.PanelHeaderSection panelHeader)
		{
			// Integer division drops any remainder. For example, an offset of 10 gives 3 lines and
			// the leftover 1 is discarded.
			return panelHeader.PanelTofOffset / 3;
		}
	}
}
