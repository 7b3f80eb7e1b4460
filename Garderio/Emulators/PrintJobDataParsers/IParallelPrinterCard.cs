/*
 * Two views of a printed card. The public view reads the sides and print order; the internal view
 * can also replace sides and set BackSideFirst. Both offer AddPage and Dispose.
 */
namespace Garderio.Emulators.PrintJobDataParsers
{
	/// <summary> IParallelPrinterCard control interface. </summary>
	public interface IParallelPrinterCardPublic
	{
		IParallelPrinterPagePublic FrontSide { get; }
		IParallelPrinterPagePublic BackSide { get; }
		bool FinishedPrinting { get; set; }
		bool BackSideFirst { get; }
		void AddPage(IParallelPrinterPagePublic page);
		void Dispose();
	}

	/// <summary> ParallelPrinterCardPrivate IParallelPrinterCard control interface. </summary>
	internal interface IParallelPrinterCardPrivate
	{
		IParallelPrinterPagePrivate FrontSide { get; set; }
		IParallelPrinterPagePrivate BackSide { get; set; }
		bool FinishedPrinting { get; set; }
		bool BackSideFirst { get; set; }
		void AddPage(IParallelPrinterPagePrivate page);
		void Dispose();
	}
}
