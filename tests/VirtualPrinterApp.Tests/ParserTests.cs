using System;
using System.Collections.Generic;
using System.Drawing;
using Garderio.Emulators.PrintJobDataParsers;
using Xunit;

namespace VirtualPrinterApp.Tests
{
	/// <summary> The job-data packet readers and the conversion of rasters to pictures. </summary>
	public class ParserTests
	{
		private static readonly byte[] Ramp = { 0x00, 0x20, 0x40, 0x60, 0x80, 0xA0, 0xC0, 0xE0 };

		private static IPrinterJobDataParserPublic ParserNamed(string name)
		{
			switch (name)
			{
				case "Neo": return new NeoJobDataParser();
				case "R3": return new R3JobDataParser();
				default: return new ArmstrongJobDataParser();
			}
		}

		/// <summary> Feeds the job in buffers of the given size and returns the pages it started. </summary>
		private static List<IParallelPrinterPagePublic> Parse(IPrinterJobDataParserPublic parser, byte[] job, int bufferSize)
		{
			List<IParallelPrinterPagePublic> pages = new List<IParallelPrinterPagePublic>();
			parser.PrinterPageRxStarted += (s, e) => pages.Add(e.PrinterPage);
			for (int at = 0; at < job.Length; at += bufferSize)
			{
				byte[] buffer = new byte[Math.Min(bufferSize, job.Length - at)];
				Array.Copy(job, at, buffer, 0, buffer.Length);
				parser.ParseIncomingDataBuffer(buffer);
			}
			return pages;
		}

		private static byte[] Row(byte[] raster, int row)
		{
			byte[] line = new byte[8];
			Array.Copy(raster, row * 8, line, 0, 8);
			return line;
		}

		[Theory]
		[InlineData("Neo")]
		[InlineData("R3")]
		[InlineData("Armstrong")]
		public void ReadersJoinATwoSidedJobSplitAcrossPackets(string family)
		{
			PrinterClient.Geometry geometry = family == "Neo" ? PrinterClient.Utopia : PrinterClient.Armstrong;
			byte[] back = { 1, 2, 3, 4, 5, 6, 7, 8 };
			byte[] job = PrinterClient.Packets(PrinterClient.Stream(geometry, Ramp, back, true), 44);
			job[5] |= 0x10; // a flag bit in the first packet's size field

			List<IParallelPrinterPagePublic> pages = Parse(ParserNamed(family), job, 13);

			Assert.Equal(2, pages.Count);
			Assert.Equal(CardSideType.FrontSide, pages[0].SideNumber);
			Assert.Equal(Ramp, Row(pages[0].YellowRaster, 0));
			Assert.Equal(Ramp, Row(pages[0].YellowRaster, 1));
			Assert.Equal(new byte[8], Row(pages[0].YellowRaster, 2));
			Assert.Equal(CardSideType.BackSide, pages[1].SideNumber);
			Assert.Null(pages[1].YellowRaster);
			Assert.Equal(back, Row(pages[1].CyanRaster, 0));
			Assert.Equal(geometry.Lines, pages[1].PanelLineCount);
		}

		[Fact]
		public void RawAndRleLinesGiveTheSameRaster()
		{
			byte[] raw = PrinterClient.Packets(PrinterClient.Stream(PrinterClient.Utopia, Ramp, null, false), 4095);
			byte[] rle = PrinterClient.Packets(PrinterClient.Stream(PrinterClient.Utopia, Ramp, null, true), 4095);

			IParallelPrinterPagePublic rawPage = Parse(new OnyxJobDataParser(), raw, raw.Length)[0];
			IParallelPrinterPagePublic rlePage = Parse(new OnyxJobDataParser(), rle, rle.Length)[0];

			Assert.Equal(Ramp, Row(rawPage.YellowRaster, 1));
			Assert.Equal(rlePage.YellowRaster, rawPage.YellowRaster);
		}

		[Fact]
		public void ColourConversionInksEachChannelAndKDarkensAll()
		{
			byte[] yellow = { 0xFF, 0, 0, 0, 0x80, 0 };
			byte[] magenta = { 0, 0xFF, 0, 0, 0x80, 0 };
			byte[] cyan = { 0, 0, 0xFF, 0, 0x80, 0 };
			byte[] black = { 0, 0, 0, 0xFF, 0x80, 0 };
			byte[] inhibit = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

			Bitmap picture = ConvertYMCKIF.CreateBitmap(3, 2, yellow, magenta, cyan, black, inhibit, inhibit);

			Assert.Equal(Color.FromArgb(255, 255, 0), picture.GetPixel(0, 0));
			Assert.Equal(Color.FromArgb(255, 0, 255), picture.GetPixel(1, 0));
			Assert.Equal(Color.FromArgb(0, 255, 255), picture.GetPixel(2, 0));
			Assert.Equal(Color.FromArgb(0, 0, 0), picture.GetPixel(0, 1));
			Assert.Equal(Color.FromArgb(63, 63, 63), picture.GetPixel(1, 1));
			Assert.Equal(Color.FromArgb(255, 255, 255), picture.GetPixel(2, 1));

			Bitmap noInk = ConvertYMCKIF.CreateBitmap(3, 2, null, null, cyan, null, null, null);
			Assert.Equal(Color.FromArgb(0, 255, 255), noInk.GetPixel(2, 0));
			Assert.Equal(Color.FromArgb(255, 255, 255), noInk.GetPixel(0, 0));

			CParallelPrinterPage rewritten = new CParallelPrinterPage();
			rewritten.PanelLineCount = 2;
			rewritten.RewritableRaster = black;
			Bitmap cleared = ConvertYMCK.CreateBmp(3, rewritten);
			Assert.Equal(Color.FromArgb(0, 0, 0), cleared.GetPixel(0, 1));
			Assert.Equal(Color.FromArgb(255, 255, 255), cleared.GetPixel(0, 0));
		}
	}
}
