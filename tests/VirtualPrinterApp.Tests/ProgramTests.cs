using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using EmulatorApp;
using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.NetworkPrinterEmulators;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintJobDataParsers;
using Xunit;

namespace VirtualPrinterApp.Tests
{
	/// <summary> The program as a user drives it: its window and its start button. </summary>
	public class ProgramTests
	{
		internal static T Get<T>(Form1 form, string name)
		{
			return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		internal static Form1 ShowForm()
		{
			PrinterClient.NextPort();
			Form1 form = new Form1();
			form.Show();
			Application.DoEvents();
			return form;
		}

		internal static void Select(Form1 form, EmulatorModelType model)
		{
			Get<ListBox>(form, "lstPrinterType").SelectedIndex = (int)model;
			Application.DoEvents();
		}

		[Fact]
		public void WindowListsTheModelsAndWhatEachHas()
		{
			using (Form1 form = ShowForm())
			{
				ListBox models = Get<ListBox>(form, "lstPrinterType");
				Assert.Equal(Enum.GetNames(typeof(EmulatorModelType)), Items(models));
				Assert.Equal("HDP8500", models.SelectedItem);

				ListBox ribbons = Get<ListBox>(form, "lstRibbonType");
				ListBox films = Get<ListBox>(form, "lstFilmType");
				ListBox lams = Get<ListBox>(form, "lstLamType");
				CheckedListBox features = Get<CheckedListBox>(form, "clbHardwareFeatures");

				foreach (EmulatorModelType model in Enum.GetValues(typeof(EmulatorModelType)))
				{
					Select(form, model);
					Assert.NotEmpty(ribbons.Items);
					Assert.Equal(model == EmulatorModelType.HDP5000 || model == EmulatorModelType.HDP8500, films.Visible);
					Assert.Equal(model == EmulatorModelType.DTC4500 || model == EmulatorModelType.DTC4500e
						|| model == EmulatorModelType.HDP5000 || model == EmulatorModelType.HDP8500, lams.Visible);
				}

				Select(form, EmulatorModelType.HDP5000);
				Assert.Equal(HDP5000PrinterEngine.RibbonList, Items(ribbons));
				Assert.Equal(new[] { "Clear", "Holographic", "Durable" }, Items(films));
				Assert.Equal(HDP8500PrinterEngine.LamList, Items(lams));
				Assert.Equal(11, ribbons.Items.Count);

				Select(form, EmulatorModelType.DTC1000M);
				Assert.Equal(DTC1000MPrinterEngine.RibbonList, Items(ribbons));
				Assert.Empty(features.Items);

				Select(form, EmulatorModelType.HDP8500);
				Assert.Contains("Has Laser Engraver", Items(features));
				Assert.True(lams.Visible);
				features.SetItemChecked(features.Items.IndexOf("Has Laminator"), false);
				Application.DoEvents();
				Assert.False(lams.Visible);
			}
		}

		private static string[] Items(ListBox list)
		{
			string[] items = new string[list.Items.Count];
			for (int i = 0; i < items.Length; i++) items[i] = list.Items[i].ToString();
			return items;
		}

		[Fact]
		public void StartButtonStartsAndStopsTheEmulators()
		{
			using (Form1 form = ShowForm())
			{
				int port = PrinterClient.NextPort();
				Get<NumericUpDown>(form, "numPort").Value = port;
				Get<NumericUpDown>(form, "numEmulators").Value = 2;
				Get<CheckBox>(form, "chkSupportRaw").Checked = true;
				Button startStop = Get<Button>(form, "btnStartStop");
				int[] ports = { port, port + 2, port + 3700, port + 4, port + 6, port + 3704 };

				for (int round = 0; round < 2; round++)
				{
					startStop.PerformClick();
					foreach (int p in ports) PrinterClient.WaitFor(() => PrinterClient.IsListening(p), "listener on " + p);
					Assert.Equal("127.0.0.1", Get<Label>(form, "lblIpAddress").Text);

					startStop.PerformClick();
					foreach (int p in ports) Assert.False(PrinterClient.IsListening(p));
				}
			}
		}

		[Fact]
		public void EveryModelStartsWithItsFamilyParserAndStops()
		{
			foreach (EmulatorModelType model in Enum.GetValues(typeof(EmulatorModelType)))
			{
				int port = PrinterClient.NextPort();
				using (GarderioNetworkPrinterWrapper printer = Wrapper.Create(model, port))
				{
					string family = ((IPrinterEmulatorPrivate)((IGarderioNetworkPrinterEmulatorPublic)printer).PrinterEngine).DataProcessor.PrinterJobDataParser.GetType().Name;
					Assert.Equal(Wrapper.ParserOf(model), family);
					Assert.StartsWith(model.ToString() + "PrinterEngine", ((IGarderioNetworkPrinterEmulatorPublic)printer).PrinterEngine.GetType().Name);
					printer.Start();
					PrinterClient.WaitFor(() => PrinterClient.IsListening(port + 2), model + " command port");
					Assert.True(PrinterClient.IsListening(port));
					printer.Stop();
					Assert.False(PrinterClient.IsListening(port));
				}
			}
		}

		[Fact]
		public void StoppedPartsNeitherThrowNorHang()
		{
			new CCommunicationPipe().Stop();

			int port = PrinterClient.NextPort();
			using (GarderioNetworkPrinterWrapper printer = Wrapper.Create(EmulatorModelType.DTC4000, port))
			{
				BasePrinterEmulator engine = (BasePrinterEmulator)((IGarderioNetworkPrinterEmulatorPublic)printer).PrinterEngine;
				printer.Start();
				PrinterClient.WaitFor(() => PrinterClient.IsListening(port + 2), "command port");
				Task pageQueueStop = Task.Run(() => ((IPrinterEmulatorPrivate)engine).PagePrintingQueue.ThreadStop());
				Assert.True(pageQueueStop.Wait(5000), "idle page queue stopped");
				printer.Stop();
				engine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_READY));
			}
		}
	}
}
