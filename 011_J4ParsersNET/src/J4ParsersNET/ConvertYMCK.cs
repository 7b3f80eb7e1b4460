using System.Drawing.Imaging;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class ConvertYMCK : ConvertYMC
	{
		public ConvertYMCK() : base()
		{ }
	}
}
