using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HidPatch;
using HidPropertyGridControls;
using HidTestPattern;
using SurID_encoder_interface;
using SurID_encoder_portal;
using SurID_USB_interface;
using Xunit;

namespace VirtualPrinterApp.Tests
{
	/// <summary> The HID and SurID libraries over the stand-ins for the encoder device. </summary>
	public class LibraryTests
	{
		/// <summary> An image whose last word is the sum of the words before it. </summary>
		private static byte[] Image(int length)
		{
			byte[] image = new byte[length];
			ushort parity = 0;
			for (int i = 0; i < length - 2; i += 2)
			{
				image[i] = (byte)(i / 2); image[i + 1] = (byte)(i / 512);
				parity += (ushort)(image[i] + (image[i + 1] << 8));
			}
			image[length - 2] = (byte)parity; image[length - 1] = (byte)(parity >> 8);
			return image;
		}

		private static ushort[] Status(CSurID_USB_interface encoder)
		{
			ushort[] status;
			encoder.encoder_status(out status);
			return status;
		}

		[Fact]
		public void EncodersAreFoundCommandedAndSentImagesInChunks()
		{
			Assert.Equal(2, CSurID_USB_interface.GetEncoderCount());
			Assert.Equal("67890", CSurID_USB_interface.GetSerialNumber(1));
			CSurID_USB_interface encoder = new CSurID_USB_interface(0);
			List<drivesAttachedInfo> drives;
			encoder.checkDrivesOnLine(out drives);
			Assert.Equal(new[] { "12345", "67890" }, drives.ConvertAll(d => d.serialNumber).ToArray());
			Assert.True(drives[0].isAttached);

			encoder.encoder_command(new ushort[] { CEncoder_commands.HOME_HEAD, 1, 2, 3, 4 }, 2, new byte[] { 7, 9 });
			ushort[] status = Status(encoder);
			Assert.Equal("Ready for card", encoder.return_status_string(status[0]));
			Assert.Equal(new ushort[] { CEncoder_commands.HOME_HEAD, 1, 2, 3, 4, 2, 0x0907 }, new ArraySegment<ushort>(status, 1, 7));

			byte[] data = new byte[12];
			encoder.encoder_data(new ushort[] { 0x0201, 0x0403, 0, 0, 0 }, 12, data);
			Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0, 0, 0, 1, 2 }, data);

			// two full chunks: the second is the last
			encoder.encoder_post_image(Image(0x10000), 3);
			Assert.Equal(new ushort[] { CEncoder_commands.POST_IMAGE_TO_SDRAM, 3, 1, 1, 0x8000, 0x8000, 0x4000 }, new ArraySegment<ushort>(Status(encoder), 1, 7));

			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, Image(0x8000 + 6));
			encoder.encoder_post_image(file, 4);
			File.Delete(file);
			Assert.Equal(new ushort[] { CEncoder_commands.POST_IMAGE_TO_SDRAM, 4, 1, 1, 0x8000, 6 }, new ArraySegment<ushort>(Status(encoder), 1, 6));
		}

		[Fact]
		public void EncoderInterfaceReportsEachKindOfError()
		{
			byte[] badParity = Image(64);
			badParity[0] ^= 1;
			Assert.Equal("Image file has bad parity", Assert.Throws<encoder_exception>(() => new CSurID_USB_interface(0).encoder_post_image(badParity, 1)).Message);

			Assert.Equal("SurID encoder command results in error # 14",
				Assert.Throws<encoder_exception>(() => new CSurID_USB_interface(0).encoder_command(new ushort[5], 0, new byte[0])).Message);

			CSurID_USB_interface missing = new CSurID_USB_interface(5);
			Assert.Equal("Win32 error # 21", Assert.Throws<Exception>(() => missing.encoder_data(new ushort[] { 1, 0, 0, 0, 0 }, 0, new byte[0])).Message);
			uint win32 = 0, usb = 0, surId = 0;
			ushort[] status;
			missing.encoder_status(out status, ref win32, ref usb, ref surId);
			Assert.Equal(21u, win32);
			Assert.Contains("error number 15", Assert.Throws<Exception>(() => CSurID_USB_interface.GetSerialNumber(5)).Message);
		}

		[Fact]
		public void EncoderFunctionsDriveTheDrive()
		{
			CSurID_encoder_functions drive = new CSurID_encoder_functions(new SurID_encoder());
			drive.get_drive_parameters();
			Assert.Equal(new[] { 512, 128, 8000, 400, -150, 300, 250, 1000, 1000 }, new[] { drive.tracking_DAC_gain, drive.tracking_DAC_offset,
				drive.Xscale_toLoad_1stEdge_focAquire, drive.Xscale_fromLoad_1stEdge_focAquire, drive.Yscale_beam_atCardBottom,
				drive.Xscale_beam_atCardLeftEdge, drive.Xscale_pitch_nm, drive.Yscale_pitch_nm, drive.sweeper_count_at_load_position });

			int toLoad = 0, fromLoad = 0;
			drive.card_sweep_targets_for_focusing(ref toLoad, ref fromLoad);
			Assert.Equal(new[] { 440, 7960 }, new[] { toLoad, fromLoad });

			drive.start_sweeping(3, toLoad, fromLoad);
			Assert.True(drive.encoder_is_sweeping());
			Assert.True(drive.encoder_is_sweeping());
			Assert.False(drive.encoder_is_sweeping());

			drive.move_head_to_scale_crossing(77);
			drive.close_the_focus_loop(true);
			drive.open_the_focus_loop();
			int x = 0, load = 0, head = 0;
			bool idle = false, onScale = false;
			drive.XY_position_and_state(ref x, ref load, ref head, ref idle, ref onScale);
			Assert.Equal(new[] { fromLoad, 1000, 77 }, new[] { x, load, head });
			Assert.True(idle && onScale);

			ushort[] values = new ushort[200];
			drive.write_values_to_flash_sector(3, 200, ref values);
			string program = Path.GetTempFileName();
			File.WriteAllBytes(program, new byte[5000]);
			using (File.OpenRead(program))
				drive.FPGA_program_data_to_flash(program);
			File.Delete(program);

			drive.Eject();
			Assert.StartsWith("Drive error: SurID USB command error", Assert.Throws<Exception>(() => drive.close_the_focus_loop(false)).Message);
			Assert.Throws<DriveException>(() => drive.Eject());
		}

		[Fact]
		public void PatternsBuildBitsAndCountTracks()
		{
			CTrackPattern track = new CTrackPattern(2);
			track.AddPattern("10", 3);
			track.AddPattern("1x", 5, true);
			track.AddPattern(0xA000, 4);
			Assert.Equal("AB-F4-00-00", track.GetHexPattern());
			track.AddPattern("1", 40);
			Assert.Equal("AB-F5-FF-FF", track.GetHexPattern());

			CTestPattern test = new CTestPattern();
			test.AddPattern(new[] { "10", "1", "2" });
			test.AddPattern(new[] { "many", "0", "1" });
			test.AddPattern(new[] { "5", "1", "1", "0", "2", "10", "3" });
			Assert.Equal(15, test.TotalTrackCount());
			Assert.Equal("10", ((CTestPattern.CPatternSet)test.m_Patterns[2]).Patterns[2].sBitPattern);
		}

		[Fact]
		public void PropertyGridShowsEditsAndSavesProperties()
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "examples", "PropertyGridExample");
			string saved = Path.GetTempFileName();
			using (Form form = new Form())
			{
				HidPropertyGrid grid = new HidPropertyGrid(Path.Combine(folder, "definitions.csv"));
				string error = "";
				Assert.Equal(0, grid.LoadProperties(Path.Combine(folder, "values.csv"), ref error));
				List<string> changes = new List<string>();
				grid.PropertyChanged += (s, e) => changes.Add(e.sPropertyName + "=" + e.sNewProperty);
				form.Controls.Add(grid);
				form.Show();
				grid.Show("Operator");

				DataGridView rows = (DataGridView)typeof(HidPropertyGrid).GetField("dgvProperties", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
				Assert.Equal(3, rows.Rows.Count);
				rows.CurrentCell = rows.Rows[0].Cells[1];
				rows.BeginEdit(true);
				rows.EditingControl.Text = "250";
				rows.EndEdit();
				DoubleClick(rows, 1);
				DoubleClick(rows, 2);
				DoubleClick(rows, 2);
				Assert.Equal(new[] { "TrackCount=250", "HighResolution=True", "Direction=2", "Direction=1" }, changes.ToArray());
				Assert.Equal("True", rows.Rows[1].Cells[1].Value);

				// a user who may see but not edit a row
				grid.Show("Guest");
				DoubleClick(rows, 1);
				Assert.Equal(4, changes.Count);

				Assert.Equal(0, grid.SaveProperties(saved, true, ref error));
			}
			HidPropertyGrid reloaded = new HidPropertyGrid(Path.Combine(folder, "definitions.csv"));
			string loadError = "";
			Assert.Equal(0, reloaded.LoadProperties(saved, ref loadError));
			File.Delete(saved);
			Assert.Equal(250, reloaded.GetPropertyValueInt("TrackCount"));
			Assert.Equal("True", reloaded.GetPropertyValue("HighResolution"));
			Assert.Equal(1.6, reloaded.GetPropertyValueDouble("PitchMicrons"));

			HidPropertyGrid noFile = new HidPropertyGrid(Path.Combine(folder, "definitions.csv"));
			noFile.SetPropertyValue("TrackCount", "300");
			Assert.Equal(300, noFile.GetPropertyValueInt("TrackCount"));
		}

		private static void DoubleClick(DataGridView rows, int row)
		{
			typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(rows, new object[] { new DataGridViewCellEventArgs(1, row) });
		}
	}
}
