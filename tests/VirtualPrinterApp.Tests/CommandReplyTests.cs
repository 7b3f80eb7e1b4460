using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EmulatorApp;
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Xunit;

namespace VirtualPrinterApp.Tests
{
	/// <summary> Printer commands and the engine's replies. </summary>
	public class CommandReplyTests
	{
		private const uint Rfid = 7, SetupMenus = 8, RibbonHandler = 17, Eeprom = 4;

		[Fact]
		public void RibbonQueryThroughTheCommandPortNamesTheChosenRibbon()
		{
			using (Form1 form = ProgramTests.ShowForm())
			using (PrinterClient client = new PrinterClient())
			{
				int port = PrinterClient.NextPort();
				ProgramTests.Select(form, EmulatorModelType.HDP8500);
				ProgramTests.Get<ListBox>(form, "lstRibbonType").SelectedIndex = 2;
				ProgramTests.Get<NumericUpDown>(form, "numPort").Value = port;
				Button startStop = ProgramTests.Get<Button>(form, "btnStartStop");
				startStop.PerformClick();

				client.Connect(port);
				Assert.Equal(0u, client.Request(1, 2228280, PrinterClient.UtilityCommand(Rfid, 0, 0, 0))[2]);
				uint[] reply = client.Request(1, 2228284, new byte[0]);
				Assert.Equal(0u, reply[2]);
				string ribbon = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP8500, 2);
				Assert.StartsWith(ribbon + ";", PrinterClient.ReplyData(client.PayloadOf(reply)));
				Assert.Equal(10u, client.Request(1, 2228284, new byte[0])[2]);
				client.Dispose();
				startStop.PerformClick();
			}
		}

		private static List<byte[]> Replies(EmulatorModelType model, PrinterMutualConfig printer, byte[] command)
		{
			PrinterInstanceConfig instance = new PrinterInstanceConfig();
			CUtopiaPrinterEngine engine = model == EmulatorModelType.C50
				? (CUtopiaPrinterEngine)new C50PrinterEngine(new HardPrinterInfoSource(instance, printer, model), 0)
				: new DTC4000PrinterEngine(new HardPrinterInfoSource(instance, printer, model), 0);
			List<byte[]> replies = new List<byte[]>();
			((IHostPrinterCommandPrinterSide)engine).CommandBufferFromPrinter += (s, e) => replies.Add(e.Buffer);
			engine.CommandBufferToPrinterIncidentHandler(command);
			return replies;
		}

		[Fact]
		public void RepliesCarryWhatTheRequestNamesOrNothing()
		{
			PrinterMutualConfig printer = new PrinterMutualConfig();
			printer.Model = EmulatorModelType.C50;
			printer.FirmwareVersion = new Version(2, 3, 4, 5);
			printer.HasMifareEncoder = true;
			printer.HasProxEncoder = true;

			Assert.Equal("2.3.4.5", PrinterClient.ReplyData(Replies(EmulatorModelType.C50, printer, PrinterClient.UtilityCommand(Eeprom, 0x04, 0x03, 0))[0]));
			Assert.Single(Replies(EmulatorModelType.C50, printer, PrinterClient.UtilityCommand(Eeprom, 0x04, 0x04, 0)));
			Assert.Equal("Bay1:2,1;Bay2:1,1;", PrinterClient.ReplyData(Replies(EmulatorModelType.C50, printer, PrinterClient.UtilityCommand(SetupMenus, 0x00, 0, 0))[0]));
			Assert.Equal("", PrinterClient.ReplyData(Replies(EmulatorModelType.DTC4000, printer, PrinterClient.UtilityCommand(Rfid, 0, 0, 1))[0]));
			Assert.Equal("", PrinterClient.ReplyData(Replies(EmulatorModelType.DTC4000, printer, PrinterClient.UtilityCommand(SetupMenus, 0x02, 0, 0))[0]));
			Assert.Empty(Replies(EmulatorModelType.DTC4000, printer, PrinterClient.UtilityCommand(RibbonHandler, 0x7F, 0, 0)));

			printer.LaminationTypeID = 6;
			Replies(EmulatorModelType.DTC4500, printer, PrinterClient.UtilityCommand(SetupMenus, 0x02, 0, 0));
			Assert.Equal("NONE", printer.LaminationType);
		}
	}
}
