using System.Drawing.Imaging;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class ConvertYMCKIF : ConvertYMCK
	{
		public ConvertYMCKIF() : base()
		{ }
	}
}
