using System.Drawing.Imaging;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class ConvertYMCK : ConvertYMC
	{
		public ConvertYMCK() : base()
		{ }

		/// <summary> Makes the page's picture with its rewritable raster playing K. </summary>
		public static System.Drawing.Bitmap CreateBmp(int width, IParallelPrinterPagePublic page)
		{
			return ConvertYMCKIF.CreateBitmap(width, page.PanelLineCount, page.YellowRaster, page.MagentaRaster, page.CyanRaster,
											  page.RewritableRaster, page.InhibitRaster, page.FlorescentRaster);
		}
	}
}
