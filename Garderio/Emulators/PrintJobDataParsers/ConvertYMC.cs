/*
 * Pixel layout matching the blue, green, red byte order of 24bpp bitmaps.
 */
namespace Garderio.Emulators.PrintJobDataParsers
{
	public class ConvertYMC
	{
		internal struct PixelData
		{
			public byte blue;
			public byte green;
			public byte red;
		}
	}
}
