// STAND-IN for the SurID encoder drive's device portal (SurID_encoder_portal): this is not the real drive.
// It keeps a small drive state (card, head position, sweeps and their stops, focus loop, flash sectors,
// FPGA program) that each LSC write changes, and reports it as the 8 status bytes the last command asks for.
// It has only the members that CSurID_encoder_functions calls.
using System;
using System.Collections.Generic;

namespace SurID_encoder_portal
{
	/// <summary> A drive error. </summary>
	public class DriveException : Exception
	{
		public DriveException(string message) : base(message)
		{ }
	}

	/// <summary> The encoder drive, reached with SCSI-style LSC writes and ASC status reads. </summary>
	public class SurID_encoder
	{
		// Command numbers, as CSurID_encoder_functions sends them
		private const byte HOME_HEAD = 5, SEEK_TO_TRACK_FROM_HOME = 6, WRITE_FLASH_SECTOR = 9, ERASE_FPGA_PROGRAM = 10,
			XFER_FPGA_PROGRAM_BYTES = 11, SET_XSCALE_TOLOAD_STOPAT = 16, SET_XSCALE_FROMLOAD_STOPAT = 17, START_SWEEP = 18,
			GET_XY_POSITION = 19, SET_NUMBER_OF_SWEEPS = 23, OPEN_FOCUS_LOOP = 25, CLOSE_FOCUS_LOOP = 26,
			SETUP_TO_REPORT_SERVO_STATE = 31, STOP_SWEEPING = 32, GET_PATTERN_WRT_PARMS = 38, GET_SHUTTLE_CARD_REFERENCES = 39,
			SET_XSCALE_TOLOAD_1ST_EDGE_FOCAQR = 43, SET_XSCALE_TOLOAD_2ND_EDGE_FOCAQR = 44, RETURN_MISC_PARAMETERS = 45;

		// ASC status codes
		private const int NO_ERROR = 0, NOT_READY_FOR_COMMAND = 14, UNKNOWN_COMMAND = 0x20, BAD_PARAMETER = 0x26;

		private bool m_cardLoaded = true;
		private const int LOAD_POSITION = 1000;	// where the shuttle takes the card in
		private int m_xPosition = LOAD_POSITION, m_headPosition;
		private bool m_headOnScale;
		private int m_toLoadStopAt, m_fromLoadStopAt, m_numberOfSweeps, m_sweepsLeft, m_sweepDirection;
		private bool m_focusLoopClosed;
		private int m_flashBusyReads;
		private readonly Dictionary<int, ushort[]> m_flashSectors = new Dictionary<int, ushort[]>();
		private byte[] m_fpgaProgram;
		private byte m_lastCommand;
		private int m_ascStatus;

		/// <summary> Size of the command buffer: a 6-byte transfer header, 4096 data bytes and a pad. </summary>
		public int format5bytes
		{
			get { return 4104; }
		}

		/// <summary> Runs a command and returns its ASC status instead of throwing. </summary>
		public int SurID_command(byte command, byte[] buffer)
		{
			try { sendLscWriteCommand(command, 0, 1, 5, buffer); }
			catch (DriveException) { }
			return m_ascStatus;
		}

		public void sendLscWriteCommand(byte operation, byte lun, int count, byte format, byte[] buffer)
		{
			m_ascStatus = Perform(operation, buffer);
			m_lastCommand = operation;
			if (m_ascStatus != NO_ERROR)
				throw new DriveException("LSC write " + operation + " failed, ASC " + m_ascStatus);
		}

		private int Perform(byte operation, byte[] buffer)
		{
			int parameter = buffer[0] + (buffer[1] << 8) + (buffer[2] << 16) + (buffer[3] << 24);
			switch (operation)
			{
				case HOME_HEAD: m_headPosition = 0; m_headOnScale = true; break;
				case SEEK_TO_TRACK_FROM_HOME: m_headPosition = parameter; m_headOnScale = true; break;
				case SET_XSCALE_TOLOAD_STOPAT: m_toLoadStopAt = parameter; break;
				case SET_XSCALE_FROMLOAD_STOPAT: m_fromLoadStopAt = parameter; break;
				case SET_NUMBER_OF_SWEEPS: m_numberOfSweeps = parameter; break;
				case START_SWEEP:
					if (!m_cardLoaded) return NOT_READY_FOR_COMMAND;
					m_sweepDirection = parameter;
					m_sweepsLeft = m_numberOfSweeps;
					break;
				case STOP_SWEEPING: m_sweepsLeft = 0; break;
				case CLOSE_FOCUS_LOOP:
					if (!m_cardLoaded) return NOT_READY_FOR_COMMAND;
					m_focusLoopClosed = true;
					break;
				case OPEN_FOCUS_LOOP: m_focusLoopClosed = false; break;
				case WRITE_FLASH_SECTOR: return WriteFlashSector(buffer);
				case ERASE_FPGA_PROGRAM: m_fpgaProgram = new byte[parameter]; break;
				case XFER_FPGA_PROGRAM_BYTES:
					int length = buffer[4] + (buffer[5] << 8);
					if (m_fpgaProgram == null || parameter + length > m_fpgaProgram.Length) return BAD_PARAMETER;
					Array.Copy(buffer, 6, m_fpgaProgram, parameter, length);
					break;
				case GET_XY_POSITION: case SETUP_TO_REPORT_SERVO_STATE: case GET_PATTERN_WRT_PARMS:
				case GET_SHUTTLE_CARD_REFERENCES: case RETURN_MISC_PARAMETERS:
				case SET_XSCALE_TOLOAD_1ST_EDGE_FOCAQR: case SET_XSCALE_TOLOAD_2ND_EDGE_FOCAQR:
					break;
				default: return UNKNOWN_COMMAND;
			}
			return NO_ERROR;
		}

		// buffer: [0] 1 = first block, [1..2] sector, [3] value count, then (index, value) word pairs from [5]
		private int WriteFlashSector(byte[] buffer)
		{
			int sector = buffer[1] + (buffer[2] << 8);
			if (buffer[0] == 1 || !m_flashSectors.ContainsKey(sector))
				m_flashSectors[sector] = new ushort[0x10000];
			for (int i = 0; i < buffer[3]; i++)
			{
				int at = 5 + 4 * i;
				m_flashSectors[sector][buffer[at] + (buffer[at + 1] << 8)] = (ushort)(buffer[at + 2] + (buffer[at + 3] << 8));
			}
			m_flashBusyReads = 1;
			return NO_ERROR;
		}

		/// <summary> Fills the 8 status bytes that the last command asks for. </summary>
		public void getSurIDinformation(byte[] buffer)
		{
			Array.Clear(buffer, 0, 8);
			switch (m_lastCommand)
			{
				case WRITE_FLASH_SECTOR:
					buffer[0] = (byte)(m_flashBusyReads > 0 ? 1 : 0);
					if (m_flashBusyReads > 0) m_flashBusyReads--;
					break;
				case SETUP_TO_REPORT_SERVO_STATE:
					Sweep();
					buffer[6] = (byte)(m_focusLoopClosed ? 1 : 0);
					buffer[7] = (byte)(m_sweepsLeft > 0 ? 1 : 0);
					break;
				case GET_XY_POSITION:
					Sweep();
					Words(buffer, m_xPosition, LOAD_POSITION, m_headPosition, 0);
					buffer[6] = (byte)(m_sweepsLeft > 0 ? 1 : 0);
					buffer[7] = (byte)(m_headOnScale ? 1 : 0);
					break;
				case GET_PATTERN_WRT_PARMS: Words(buffer, 512, 128, 8000, 400); break;
				case GET_SHUTTLE_CARD_REFERENCES: Words(buffer, 150, 300, 25, 100); break;
				case RETURN_MISC_PARAMETERS: buffer[0] = 40; break;
			}
		}

		// Each status read while sweeping finishes one sweep: the shuttle reaches the stop it was heading for
		private void Sweep()
		{
			if (m_sweepsLeft == 0) return;
			m_xPosition = m_sweepDirection == 1 ? m_toLoadStopAt : m_fromLoadStopAt;
			m_sweepDirection ^= 1;
			m_sweepsLeft--;
		}

		private static void Words(byte[] buffer, params int[] words)
		{
			for (int i = 0; i < words.Length; i++)
			{
				buffer[2 * i] = (byte)words[i];
				buffer[2 * i + 1] = (byte)(words[i] >> 8);
			}
		}

		public string getFunctionStatus()
		{
			return "command " + m_lastCommand + ", ASC status " + m_ascStatus + (m_cardLoaded ? "" : ", no card");
		}

		public int return_Asc_status()
		{
			return m_ascStatus;
		}

		public void Eject()
		{
			if (!m_cardLoaded)
				throw new DriveException("no card to eject");
			m_cardLoaded = false;
			m_sweepsLeft = 0;
			m_focusLoopClosed = false;
		}
	}
}
