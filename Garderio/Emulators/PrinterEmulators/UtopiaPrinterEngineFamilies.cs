using System;

using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// The Utopia printer engine families: each one gives its data processor the job-data parser of its printers.
	/// </summary>
	public class NeoPrinterEngine : CUtopiaPrinterEngine
	{
		public NeoPrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber) : base(printerInformationSource, printerNumber)
		{
			m_dataProcessor.PrinterJobDataParser = new NeoJobDataParser();
		}
	}

	public class OnyxPrinterEngine : CUtopiaPrinterEngine
	{
		public OnyxPrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber) : base(printerInformationSource, printerNumber)
		{
			m_dataProcessor.PrinterJobDataParser = new OnyxJobDataParser();
		}
	}

	public class R3PrinterEngine : CUtopiaPrinterEngine
	{
		public R3PrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber) : base(printerInformationSource, printerNumber)
		{
			m_dataProcessor.PrinterJobDataParser = new R3JobDataParser();
		}
	}
}
