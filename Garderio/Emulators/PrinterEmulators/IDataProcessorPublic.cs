using System;
using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// The public interface to an individual generic card printer.
	/// </summary>
	public interface IDataProcessorPublic : IDisposable
	{
		/// <summary>
		/// The parser is settable, so it can be replaced after the processor exists.
		/// </summary>
		IPrinterJobDataParserPublic PrinterJobDataParser { get; set; }
	}
}
