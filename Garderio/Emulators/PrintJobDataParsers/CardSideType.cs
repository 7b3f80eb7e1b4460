using System;

namespace Garderio.Emulators.PrintJobDataParsers
{
	/// <summary> CardSideType – Used to indicate Panel Type (Front, Back) in C3 ParallelPrinterPage
	/// . </summary>
	public enum CardSideType
	{
		/// <summary>
		/// Zero value, so a new CPrinterDocument's CurrentSide starts as NeitherSide until it is
		/// set.
		/// </summary>
		NeitherSide,
		FrontSide,
		BackSide
	}
}
