using System.Drawing;
using System.Drawing.Imaging;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class ConvertYMCKIF : ConvertYMCK
	{
		public ConvertYMCKIF() : base()
		{ }

		/// <summary> Makes the page's picture from its Y, M, C and K rasters. </summary>
		public static new Bitmap CreateBmp(int width, IParallelPrinterPagePublic page)
		{
			return CreateBitmap(width, page.PanelLineCount, page.YellowRaster, page.MagentaRaster, page.CyanRaster,
								page.BlackRaster, page.InhibitRaster, page.FlorescentRaster);
		}

		/// <summary> Converts one-byte-a-pixel ink rasters (0 = no ink, null = no ink at all) to a 24bpp picture.
		/// Inhibit and fluorescent panels leave the colour as it is. </summary>
		public static unsafe Bitmap CreateBitmap(int width, int height, byte[] yellow, byte[] magenta, byte[] cyan,
												 byte[] black, byte[] inhibit, byte[] florescent)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			try
			{
				for (int row = 0; row < height; row++)
				{
					PixelData* pixel = (PixelData*)((byte*)bitmapData.Scan0 + row * bitmapData.Stride);
					for (int column = 0; column < width; column++, pixel++)
					{
						int index = row * width + column;
						int white = 255 - Ink(black, index);
						pixel->red = (byte)((255 - Ink(cyan, index)) * white / 255);
						pixel->green = (byte)((255 - Ink(magenta, index)) * white / 255);
						pixel->blue = (byte)((255 - Ink(yellow, index)) * white / 255);
					}
				}
			}
			finally
			{
				bitmap.UnlockBits(bitmapData);
			}
			return bitmap;
		}

		private static byte Ink(byte[] raster, int index)
		{
			return raster == null ? (byte)0 : raster[index];
		}
	}
}
