using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using EmulatorApp;
using Garderio.Emulators.NetworkPrinterEmulators;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintJobDataParsers;
using Xunit;

namespace VirtualPrinterApp.Tests
{
	/// <summary> Builds an emulator as Form1 does, with no simulated print delays. </summary>
	internal static class Wrapper
	{
		public static GarderioNetworkPrinterWrapper Create(EmulatorModelType model, int port)
		{
			PrinterInstanceConfig config = new PrinterInstanceConfig();
			config.PortNumber = port;
			config.PrinterModel = model;
			config.InstanceName = model.ToString();
			GarderioNetworkPrinterWrapper printer = new GarderioNetworkPrinterWrapper(config, 0, model);
			IPrinterEmulatorPublic engine = ((IGarderioNetworkPrinterEmulatorPublic)printer).PrinterEngine;
			engine.FeedTime = 0;
			engine.PanelPrintTime = 0;
			engine.TransferTime = 0;
			return printer;
		}

		public static string ParserOf(EmulatorModelType model)
		{
			switch (model)
			{
				case EmulatorModelType.DTC1000M:
				case EmulatorModelType.DTC1000:
				case EmulatorModelType.DTC4000:
				case EmulatorModelType.DTC4500: return "NeoJobDataParser";
				case EmulatorModelType.HDP8500: return "R3JobDataParser";
				case EmulatorModelType.HDP5000: return "ArmstrongJobDataParser";
				default: return "OnyxJobDataParser";
			}
		}

		public static PrinterClient.Geometry GeometryOf(EmulatorModelType model)
		{
			return model == EmulatorModelType.HDP8500 || model == EmulatorModelType.HDP5000 ? PrinterClient.Armstrong : PrinterClient.Utopia;
		}
	}

	/// <summary> Jobs sent over the network on 127.0.0.1, received and printed. </summary>
	public class NetworkJobTests
	{
		private static readonly byte[] Ramp = { 0x00, 0x20, 0x40, 0x60, 0x80, 0xA0, 0xC0, 0xE0 };

		private class Printed
		{
			public List<byte[]> Jobs = new List<byte[]>();
			public List<IParallelPrinterPagePublic> Pages = new List<IParallelPrinterPagePublic>();
		}

		private static Printed Watch(GarderioNetworkPrinterWrapper printer)
		{
			Printed printed = new Printed();
			printer.JobReceived += (s, e) => { lock (printed) printed.Jobs.Add(((PrintJobInfo)e.Job).PrintData); };
			printer.NetworkPrinterPagePrinted += (s, e) => { lock (printed) printed.Pages.Add(e.PrinterPage); };
			return printed;
		}

		[Fact]
		public void NetworkJobRunsItsSessionAndArrivesWhole()
		{
			int port = PrinterClient.NextPort();
			using (GarderioNetworkPrinterWrapper printer = Wrapper.Create(EmulatorModelType.HDP8500, port))
			using (PrinterClient client = new PrinterClient())
			{
				Printed printed = Watch(printer);
				printer.Start();
				byte[] job = PrinterClient.Job(PrinterClient.Armstrong, Ramp, null);
				client.Open(port);

				// clients connecting at once each get a session of their own
				List<TcpClient> others = new List<TcpClient>();
				for (int i = 0; i < 6; i++) others.Add(new TcpClient(PrinterClient.Loopback, port) { ReceiveTimeout = 10000 });
				HashSet<int> sessions = new HashSet<int>();
				foreach (TcpClient other in others)
				{
					byte[] hello = PrinterClient.ReadExactly(other.GetStream(), 5);
					sessions.Add((hello[3] << 8) + hello[4]);
					other.Close();
				}
				Assert.Equal(6, sessions.Count);

				client.SendJob(job);
				PrinterClient.WaitFor(() => printed.Jobs.Count == 1, "job");
				Assert.Equal(job, printed.Jobs[0]);
				List<int> statuses = client.Statuses;
				Assert.True(statuses.IndexOf(4) < statuses.IndexOf(6) && statuses.IndexOf(6) < statuses.IndexOf(7), string.Join(",", statuses));

				// the other clients never started keep-alives, and stopping does not wait for them
				DateTime stopping = DateTime.Now;
				printer.Stop();
				Assert.True(DateTime.Now - stopping < TimeSpan.FromSeconds(10), "stopped in time");
			}
		}

		[Fact]
		public void ClientClosingEarlyLeavesTheEmulatorServingTheNextJob()
		{
			int port = PrinterClient.NextPort();
			using (GarderioNetworkPrinterWrapper printer = Wrapper.Create(EmulatorModelType.DTC4500, port))
			using (PrinterClient early = new PrinterClient())
			using (PrinterClient next = new PrinterClient())
			{
				Printed printed = Watch(printer);
				printer.Start();
				byte[] job = PrinterClient.Job(PrinterClient.Utopia, Ramp, null);
				early.Open(port);
				early.SendJob(job, true);
				PrinterClient.WaitFor(() => printed.Jobs.Count == 1 && printed.Pages.Count == 1, "early job and page");
				next.Open(port);
				next.SendJob(job);
				PrinterClient.WaitFor(() => printed.Jobs.Count == 2 && printed.Pages.Count == 2, "next job and page");
				Assert.Equal(job, printed.Jobs[1]);
				AssertRamp(printed.Pages[1], CardSideType.FrontSide);
				printer.Stop();
			}
		}

		[Fact]
		public void StoppingWhileACardPrintsLeavesTheProgramRunning()
		{
			int port = PrinterClient.NextPort();
			using (PrinterClient client = new PrinterClient())
			{
				GarderioNetworkPrinterWrapper printer = Wrapper.Create(EmulatorModelType.DTC4500, port);
				((IGarderioNetworkPrinterEmulatorPublic)printer).PrinterEngine.PanelPrintTime = 2;
				printer.Start();
				client.Open(port);
				client.SendJob(PrinterClient.Job(PrinterClient.Utopia, Ramp, null));
				printer.Stop();
				printer.Dispose();
				// the page's simulated print time runs out with nothing left to report to
				Thread.Sleep(3000);
			}
		}

		[Fact]
		public void RawJobIsReceivedAndPrinted()
		{
			int port = PrinterClient.NextPort();
			using (GarderioNetworkPrinterWrapper printer = Wrapper.Create(EmulatorModelType.DTC4500e, port))
			{
				((IGarderioNetworkPrinterEmulatorPublic)printer).PrintServer.SupportRaw = true;
				Printed printed = Watch(printer);
				printer.Start();
				byte[] job = PrinterClient.Job(PrinterClient.Utopia, Ramp, null);
				PrinterClient.WaitFor(() => PrinterClient.IsListening(port + 3700), "raw port");
				PrinterClient.SendRaw(port, job);
				PrinterClient.WaitFor(() => printed.Jobs.Count == 1 && printed.Pages.Count == 1, "raw job and page");
				Assert.Equal(job, printed.Jobs[0]);
				AssertRamp(printed.Pages[0], CardSideType.FrontSide);
				printer.Stop();
			}
		}

		[Fact]
		public void EachFamilyPrintsTwoSidedCardsSplitOverPackets()
		{
			foreach (EmulatorModelType model in new[] { EmulatorModelType.DTC1000, EmulatorModelType.C50, EmulatorModelType.HDP8500, EmulatorModelType.HDP5000 })
			{
				int port = PrinterClient.NextPort();
				using (GarderioNetworkPrinterWrapper printer = Wrapper.Create(model, port))
				using (PrinterClient client = new PrinterClient())
				{
					Printed printed = Watch(printer);
					printer.Start();
					byte[] back = { 0xFF, 0x00, 0x80, 0x00, 0x00, 0x00, 0x00, 0x10 };
					byte[] job = PrinterClient.Packets(PrinterClient.Stream(Wrapper.GeometryOf(model), Ramp, back, true), 44);
					client.Open(port);
					client.SendJob(job);
					PrinterClient.WaitFor(() => printed.Pages.Count == 2, model + " pages");
					AssertRamp(printed.Pages[0], CardSideType.FrontSide);
					IParallelPrinterPagePublic backPage = printed.Pages[1];
					Assert.Equal(CardSideType.BackSide, backPage.SideNumber);
					Assert.Equal(Color.FromArgb(0, 255, 255), backPage.RasterBitmap.GetPixel(0, 0));
					Assert.Equal(Color.FromArgb(255, 255, 255), backPage.RasterBitmap.GetPixel(0, 1));
					printer.Stop();
				}
			}
		}

		private static void AssertRamp(IParallelPrinterPagePublic page, CardSideType side)
		{
			Assert.Equal(side, page.SideNumber);
			Assert.Equal(Ramp, new ArraySegment<byte>(page.YellowRaster, 0, 8));
			Bitmap picture = page.RasterBitmap;
			Assert.Equal(8, picture.Width);
			Assert.Equal(Color.FromArgb(255, 255, 31), picture.GetPixel(7, 0));
			Assert.Equal(Color.FromArgb(255, 255, 31), picture.GetPixel(7, 1));
			Assert.Equal(Color.FromArgb(255, 255, 255), picture.GetPixel(7, 2));
		}

		[Fact]
		public void FormSavesTheJobAndShowsBothSides()
		{
			string folder = Path.Combine(Path.GetTempPath(), "vp" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string before = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			try
			{
				using (Form1 form = ProgramTests.ShowForm())
				using (PrinterClient client = new PrinterClient())
				{
					int port = PrinterClient.NextPort();
					ProgramTests.Select(form, EmulatorModelType.DTC4500);
					ProgramTests.Get<NumericUpDown>(form, "numPort").Value = port;
					ProgramTests.Get<CheckBox>(form, "chkSaveJobsToPrn").Checked = true;
					ProgramTests.Get<CheckBox>(form, "chkSavePagesToJpg").Checked = true;
					Button startStop = ProgramTests.Get<Button>(form, "btnStartStop");
					startStop.PerformClick();

					byte[] job = PrinterClient.Job(PrinterClient.Utopia, Ramp, Ramp);
					client.Open(port);
					client.SendJob(job);
					ListBox pagesSeen = ProgramTests.Get<ListBox>(form, "lstPagesSeen");
					PrinterClient.WaitFor(() => pagesSeen.Items.Count == 2, "two pages in the window");
					Assert.NotNull(ProgramTests.Get<PictureBox>(form, "picFront").Image);
					Assert.NotNull(ProgramTests.Get<PictureBox>(form, "picBack").Image);
					Assert.Contains("Side:BackSide", pagesSeen.Items[1].ToString());
					Assert.Equal(job, File.ReadAllBytes("Job0.prn"));
					Assert.True(File.Exists("Bitmap1.jpg"));
					startStop.PerformClick();
				}
			}
			finally
			{
				Environment.CurrentDirectory = before;
			}
		}
	}
}
