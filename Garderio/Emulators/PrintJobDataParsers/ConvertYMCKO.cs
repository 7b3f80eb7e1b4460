/*
 * Subclass of ConvertYMCK that adds nothing; it inherits CreateBmp unchanged.
 */
using System.Drawing.Imaging;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class ConvertYMCKO : ConvertYMCK
	{
		public ConvertYMCKO() : base()
		{ }
	}
}
