/*
 * Emulates the command side of a card printer. An incoming buffer is unwrapped from an SPacket
 * into a UtopiaMessage. A utility command request inside it is decoded into a
 * UtilityCommandMessage and routed by its command class to a handler that picks a
 * PrinterResponseRequest. GetOutgoingCommandResponse then turns that choice into reply text from
 * the current printer status and wraps it back up the same way, as UtilityCommandResponse,
 * UtopiaMessage and SPacket, so ParseIncomingCommandBuffer must run first for each command. The
 * two calls share the parsed packet, message, current and saved command, last request and a
 * no-response window, and some handlers also change emulator state such as the EEPROM misc flags,
 * the input hopper, the LCD lines or a page cancel.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Text;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// CUtopiaPrinterEngine class.
	/// </summary>
	public class CUtopiaPrinterEngine : BasePrinterEmulator, IPrinterEmulatorInternal, IPrinterEmulatorPrivate
	{
		#region public class variables...
		#endregion public class variables...

		#region protected class variables...
		#endregion protected class variables...

		#region private class variables...
		protected const int m_blockSizeBytes = 16;
		protected const int m_keySizeBytes = 32;
		protected const int m_bitsPerByte = 8;
		#endregion private class variables...

		#region public enumerations...
		/// <summary>
		/// RFIDInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum RFIDInstruction : uint
		{
			/// <summary>
			/// Matched by RfidUtilityCommand, which then chooses between ribbon and film data from
			/// Parameter2.
			/// </summary>
			GET_MEDIA_INFO			=  0x00,
		};

		/// <summary>
		/// EEPROMInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum EEPROMInstruction : uint
		{
			/// <summary>
			/// Instruction codes read from bytes 4 to 7 of an EEPROM-class utility command;
			/// EepromUtilityCommand also matches 0x02 by number and gives it no reply.
			/// </summary>
			None = 0,
			PRINTER_SETTINGS		= 0x01,
			GET_FACTORY				= 0x04,
			GET_CARD_COUNT			= 0x05,
			MISC_FLAGS				= 0x07,
		};

		/// <summary>
		/// SystemSelfTestInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum SystemSelfTestInstruction : uint
		{
			/// <summary>
			/// SystemUtilityCommand acts on STATUS, CANCEL_PRINT_JOB, ECARD_STATUS and
			/// GET_PRINT_QUEUE_STATUS; Reset and GetErrorInfo reach its default branch and get no
			/// reply.
			/// </summary>
			Reset					= 0x00,
			STATUS					= 0x04,
			GetErrorInfo			= 0x05,
			CANCEL_PRINT_JOB		= 0x06,
			ECARD_STATUS			= 0x0A,
			GET_PRINT_QUEUE_STATUS	= 0x0B,
		};

		/// <summary>
		/// HopperSelectedType values - use in the CUtopiaPrinterEngine class.
		/// </summary>
		public enum HopperSelectedType : int
		{
			/// <summary>
			/// CardHandlerUtilityCommand maps these Parameter1 values: None toggles m_inputHopper
			/// between 1 and 2, LeftHopper sets 2, RightHopper sets 1, ExceptionFeed only sets
			/// ExceptionFeed, and OffsetHopper changes nothing.
			/// </summary>
			None			= 0x00,
			LeftHopper		= 0x01,
			RightHopper		= 0x02,
			ExceptionFeed	= 0x03,
			OffsetHopper	= 0x08,
		};


		/// <summary>
		/// RibbonHandlerSubControllerInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum RibbonHandlerSubControllerInstruction : uint
		{
			CALIBRATE_RIBBON		= 0x00
		};

		/// <summary>
		/// RFIDMediaParameter2 values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum RFIDMediaParameter2 : uint
		{
			/// <summary>
			/// Read from Parameter2 of a GET_MEDIA_INFO command, not from Parameter1.
			/// </summary>
			GET_RIBBON_INFO			= 0x00,
			GET_FILM_INFO			= 0x01
		};

		/// <summary>
		/// CardHandlerSubControllerInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum CardHandlerSubControllerInstruction : uint
		{
			/// <summary>
			/// Only HOPPER_SELECT is handled; CLEAN_PRINTER and None get no reply.
			/// </summary>
			None					= 0x00,
			HOPPER_SELECT			= 0x04,
			CLEAN_PRINTER			= 0x05,
		};

		/// <summary>
		/// LCDInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum LCDInstruction : uint
		{
			/// <summary>
			/// LcdUtilityCommand also handles instructions 1 and 2 by number.
			/// </summary>
			DUMP_LCD_SCREEN		= 0x00
		};

		/// <summary>
		/// EEPROMFactoryParameter1 values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum EEPROMFactoryParameter1 : uint
		{
			/// <summary>
			/// Parameter1 values for GET_FACTORY; EepromUtilityCommand also treats 0x00 like
			/// GET_SERIAL_NUMBER and matches 0x01 and 0x02 by number.
			/// </summary>
			None				= 0x00,
			GET_VERSION_INFO	= 0x03,
			GET_SERIAL_NUMBER	= 0x04,
		};

		/// <summary>
		/// EEPROMSettingsParameter1 values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum EEPROMSettingsParameter1 : uint		// parm1 to get either default EEPROM values or current values
		{
			/// <summary>
			/// EepromUtilityCommand compares Parameter1 with zero rather than with these members:
			/// zero yields USER_STRUCTURE and any other value DEFAULT_STRUCTURE.
			/// </summary>
			GET_DEF_PRINTER_SETTINGS	= 0x00,
			GET_PRINTER_SETTINGS		= 0x01
		}
		/// <summary>
		/// SystemSelfTestReset values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum SystemSelfTestResetParameter1 : uint
		{
			None				= 0x00,
			UPDATE_FIRMWARE		= 0x01
		};

		/// <summary>
		/// SystemSelfTestStatus values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum SystemSelfTestStatusParameter1 : uint
		{
			/// <summary>
			/// Both members lead SystemUtilityCommand to the same ErrorStatus reply.
			/// </summary>
			GET_PRINTER_SETTINGS	= 0x00,
			GET_PRINTER_STATUS		= 0x01
		};

		/// <summary>
		/// MagEncoderSubControllerInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum MagEncoderSubControllerInstruction : uint
		{
			GET_MAG_DATA			= 0x00,
			READ_MAG_DATA			= 0x01
		};

		/// <summary>
		/// LaminatorInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum LaminatorInstruction : uint
		{
			/// <summary>
			/// GET_ALL_LAM_INFO and GET_LAMINATE_FILM_INFO are answered by LaminatorUtilityCommand;
			/// None and any other value get no reply.
			/// </summary>
			None					= 0x00,
			GET_ALL_LAM_INFO		= 0x02,
			GET_LAMINATE_FILM_INFO	= 0x04
		};

		/// <summary>
		/// SetupMenusInstruction values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum SetupMenusInstruction : uint
		{
			/// <summary>
			/// SetupMenusUtilityCommand answers GET_DEVICE_CONFIG with the encoder bay list and
			/// GET_LANGUAGE_DISPLAYED with GetLanguageDisplayed; GET_SECURE_TOKEN is matched but
			/// left at NoResponse, so it gets no reply.
			/// </summary>
			GET_DEVICE_CONFIG	= 0x00,
			GET_SECURE_TOKEN	= 0x04,
			PASSWORD			= 0x05,
			GET_LANGUAGE_DISPLAYED = 15,
		};

		/// <summary>
		/// SetupMenusPasswordParameter1 values - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum SetupMenusPasswordParameter1 : int
		{
			DISABLE	= 0,
			ENABLE	= 1,
		};

		/// <summary>
		/// Enumeration for SPacket parsing states - used in CUtopiaPrinterEngine class.
		/// </summary>
		public enum SPACKET_PARSE_STATES : int
		{
			None					= 0,
			SPACKET_PARSE_START_1	= 1,
			SPACKET_PARSE_START_2	= 2,
			SPACKET_PARSE_CHANNEL_1	= 3,
			SPACKET_PARSE_CHANNEL_2	= 4,
			SPACKET_PARSE_PAYLOAD_1	= 5,
			SPACKET_PARSE_PAYLOAD_2	= 6,
			SPACKET_PARSE_REST		= 7,
		};

		/// <summary>
		/// DATA_STREAM_STATES values - used in CUtopiaPrinterEngine.
		/// </summary>
		public enum DATA_STREAM_STATES : int
		{
			DATA_STREAM_SECTION_ID		= 0,
			DATA_STREAM_SECTION_SIZE	= 1,
			DATA_STREAM_REST_OF_SECTION	= 2,
			DATA_STREAM_PANEL_DATA_1	= 3,
			DATA_STREAM_PANEL_DATA_2	= 4,
			DATA_STREAM_PANEL_DATA_3	= 5,
			DATA_STREAM_PANEL_DATA_4	= 6,
			DATA_STREAM_PANEL_DATA_5	= 7,
			DATA_STREAM_PANEL_DATA_6	= 8,
		}

 	#region sections from network messenger.h
		public enum JobSectionTypes : uint
		{
 			NullSection				= 0x00,
 			JobInformation			= 0x01,
 			PreTransfer				= 0x03,
 			PreLam					= 0x04,
			SmartEncoder			= 0x05,
			MagHeader				= 0x09,
			MagTrackData			= 0x0A,
			PanelHeader				= 0x0F,
			PanelLineData			= 0x10,
			TransferSettings		= 0x11,
			ImageTransfer			= 0x12,
			LaminationSettings		= 0x13,
			LegacyLam				= 0x14,
			ExtendedLam				= 0x15,
			Comment					= 0x22,
			EndOfJob				= 0x63,
			NoData					= 0xffff,
		}
 		#endregion sections from network messenger.h

		public enum UtilityCommandClasses : uint
		{
			/// <summary>
			/// Read low byte first from the first four bytes of a utility command;
			/// ParseUtilityCommand dispatches on it, and since 10 has no member a command with that
			/// class falls through the switch with NoResponse.
			/// </summary>
			Testing					= 0,	// These 12 classes come from Utility.h (utilitycommandclass_t)
			DCMotors				= 1,
			StepperMotors			= 2,
			Sensors					= 3,
			EEPROM					= 4,
			LCD						= 5,
			Combinations			= 6,
			RFID					= 7,
			SetupMenus				= 8,
			Apdu					= 9,
			CardHandlerSubController		= 11,
			FlipperTableSubController		= 12,
			PanelPrinterSubController		= 13,	// panelprinterinstructiontype_t
			ImageTransferSubController		= 14,	// imagetransferinstructiontype_t
			MagEncoderSubController			= 15,	// MagEncoderMiscInstructionType_t
			OutputStackerSubController		= 16,	// outputstackerinstructiontype_t
			RibbonHandlerSubController		= 17,	// RibbonHandlerSubControllerInstructions_t
			ECard							= 18,	// ECardInstructions_t
			Laminator						= 19,	// LaminatorInstruction_t
			Armstrong						= 20,	// ArmstrongInstruction_t
			SystemSelfTests					= 0x32,
		}



		/// <summary>
		/// Enum to define the different types of messages that can be passed in a packet.
		/// </summary>
		public enum UtopiaMessageTypes : uint
		{
			/// <summary>
			/// Read from the first four bytes of a UtopiaMessage; NoPayload and Error are also
			/// assigned by the UtopiaMessage constructor for an empty or too-short payload, and
			/// ParseIncomingCommandBuffer acts only on UtilityCommandRequest.
			/// </summary>
			PrintJobMessage			= 0,
			UtilityCommandRequest	= 1,
			UtilityCommandResponse	= 2,
			AsyncHostMessage		= 3,
			NoPayload				= 4,
			Error					= 0xFFFFFFFF,
		};

		private enum PacketIdentifierType : ushort
		{
			/// <summary>
			/// Accepted values for the first two bytes of an SPacket, read low byte first; any
			/// other value leaves the SPacket invalid.
			/// </summary>
			uiHC_GARDERIO_START_PACKET_ID = 0x7346,
			uiHC_GARDERIO_PACKET_ID = 0x6746,
			uiHC_GARDERIO_ENCRYPTED_CONTROL_PACKET_ID = 0x6146,
		};

		private enum CommunicationChannelType : ushort
		{
			uiHC_CH_CTRL	= 0,
			uiHC_CH_DATA	= 1,
			uiHC_CH_SERIAL	= 2,
		};

		/// <summary>
		/// Structure to define the format of an utopia message.
		/// </summary>
		protected class UtopiaMessage
		{
			/// <summary>
			/// m_type and m_reserved are the two little-endian 32-bit words of the 8-byte header;
			/// m_reserved is carried unchanged into ToByteArray.
			/// </summary>
			private uint m_type;
			private uint m_reserved;
			private byte[] m_data;

			/// <summary>
			/// Splits a payload into header and body: for bytes 01 00 00 00 00 00 00 00 AA BB the
			/// type is 1 (UtilityCommandRequest), reserved is 0 and Data is {AA, BB}. An empty
			/// payload gives NoPayload and 1 to 7 bytes give Error, and in both cases Data stays
			/// null.
			/// </summary>
			public UtopiaMessage(byte[] thePayload)
			{
				if (thePayload.Length == 0)		// NoPayload
				{
					m_type = (uint)CUtopiaPrinterEngine.UtopiaMessageTypes.NoPayload;
					m_reserved = 0;
				}
				else if (thePayload.Length > 7)	// thePayload contains a UtopiaMessage (i.e. at least 8 byte header)
				{
					m_type = ((uint)thePayload[3] << 24) + ((uint)thePayload[2] << 16) + ((uint)thePayload[1] << 8) + (uint)thePayload[0];
					m_reserved = ((uint)thePayload[7] << 24) + ((uint)thePayload[6] << 16) + ((uint)thePayload[5] << 8) + (uint)thePayload[4];
					// Exactly 8 bytes gives an empty but non-null Data array.
					m_data = new byte[(thePayload.Length - 8)];
					for (int i = 0; i < m_data.Length; i++)
						m_data[i] = thePayload[i + 8];
				}
				else							// Error (too small to contain a UtopiaMessage)
					m_type = (uint)UtopiaMessageTypes.Error;
			}	// end of UtopiaMessage constructor...

			public byte[] Data
			{
				get { return m_data; }
				set { m_data = value; }
			}

			/// <summary>
			/// The setter lets a reply reuse a parsed header and change only the type.
			/// </summary>
			public CUtopiaPrinterEngine.UtopiaMessageTypes MessageType
			{
				get { return (UtopiaMessageTypes)m_type; }
				set { m_type = (uint)value; }
			}

			/// <summary>
			/// Writes the same layout the constructor reads, so new UtopiaMessage(x.ToByteArray())
			/// reproduces type, reserved word and data; Data must be non-null here.
			/// </summary>
			public byte[] ToByteArray()
			{
				byte[] theArray = new byte[8 + m_data.Length];

				theArray[0] = (byte)(m_type);
				theArray[1] = (byte)(m_type >> 8);
				theArray[2] = (byte)(m_type >> 16);
				theArray[3] = (byte)(m_type >> 24);

				theArray[4] = (byte)(m_reserved);
				theArray[5] = (byte)(m_reserved >> 8);
				theArray[6] = (byte)(m_reserved >> 16);
				theArray[7] = (byte)(m_reserved >> 24);

				m_data.CopyTo(theArray, 8);

				return theArray;
			}
		}	// end UtopiaMessage class...

		/// <summary>
		/// Structure to define the format of an utopia SPacket.
		/// </summary>
		protected class SPacket
		{
			public enum ChannelType : ushort
			{
				ControlChannel	= 0,
				DataChannel		= 1,
			}

			/// <summary>
			/// Wire layout is a 6-byte header of packet id, channel and payload size, each 16-bit
			/// little-endian, then the payload, then a 16-bit end word.
			/// </summary>
			private ushort m_uiPacketId;
			private ushort m_uiChannel;
			private ushort m_uiPayloadSize;
			private byte[] m_payload;
			private ushort m_uiPacketEnd;
			private bool m_valid;

			public SPacket(byte[] theBuffer, int startingIndex)
			{
				ConstructorCommon(theBuffer, startingIndex);
			}

			public SPacket(byte[] theBuffer)
			{
				ConstructorCommon(theBuffer, 0);
			}
			
			/// <summary>
			/// Parses an SPacket that begins at startingIndex. The buffer must hold more than
			/// startingIndex + 6 bytes, or nothing is read and Valid stays false. Only the low 12
			/// bits of the size word give the payload length: a size word of 0x1010 yields a
			/// 16-byte payload, while PayloadSize keeps the whole 0x1010.
			/// </summary>
			private void ConstructorCommon(byte[] theBuffer, int startingIndex)
			{
				m_valid = false;
				int i = 0;

				if (theBuffer.Length > (startingIndex + 6))		// 6 bytes is minimul SPacket header size
				{
					// Low byte first, so buffer bytes 34 12 give the id 0x1234.
					m_uiPacketId = (ushort)((theBuffer[startingIndex + 1] << 8) + theBuffer[startingIndex + 0]);
					if (m_uiPacketId == (ushort)CUtopiaPrinterEngine.PacketIdentifierType.uiHC_GARDERIO_START_PACKET_ID ||
						m_uiPacketId == (ushort)CUtopiaPrinterEngine.PacketIdentifierType.uiHC_GARDERIO_PACKET_ID ||
						m_uiPacketId == (ushort)CUtopiaPrinterEngine.PacketIdentifierType.uiHC_GARDERIO_ENCRYPTED_CONTROL_PACKET_ID)
					{
						m_uiChannel = (ushort)((theBuffer[startingIndex + 3] << 8) + theBuffer[startingIndex + 2]);
						m_uiPayloadSize = (ushort)((theBuffer[startingIndex + 5] << 8) + theBuffer[startingIndex + 4]);
						// The 0x0FFF mask caps the payload at 4095 bytes; the top four bits of the
						// size word are not part of the length.
						m_payload = new byte[m_uiPayloadSize & 0x0FFF];
						i = startingIndex + 6;
						// The buffer must hold the whole payload and the two end bytes after it,
						// or the array indexing throws IndexOutOfRangeException.
						for (int x = 0; x < (m_uiPayloadSize & 0x0FFF); x++)
						{
							m_payload[x] = theBuffer[i];
							i++;
						}
						m_valid = true;
					}
					else
						m_valid = false;

					m_uiPacketEnd = (ushort)((theBuffer[i + 1] << 8) + theBuffer[i + 0]);
				}
			}

			public bool Valid
			{
				get { return m_valid;}
			}

			public ushort UiPacketId
			{
				get { return m_uiPacketId; }
				set { m_uiPacketId = value; }
			}

			public ushort UiChannel
			{
				get { return m_uiChannel; }
				set { m_uiChannel = value; }
			}

			/// <summary>
			/// Holds the raw size word as read, top four bits included; ToByteArray ignores it and
			/// writes the actual payload length instead.
			/// </summary>
			public ushort PayloadSize
			{
				get { return m_uiPayloadSize; }
				set { m_uiPayloadSize = value; }
			}

			public byte[] Payload
			{
				get { return m_payload; }
				set { m_payload = value; }
			}

			public ushort UiPacketEnd
			{
				get { return m_uiPacketEnd; }
				set { m_uiPacketEnd = value; }
			}

			/// <summary>
			/// Writes the header, payload and end word, 8 bytes plus the payload. The size field
			/// comes from Payload.Length, so replacing Payload keeps the header consistent: a
			/// 58-byte payload gives a 66-byte packet with size bytes 3A 00.
			/// </summary>
			public byte[] ToByteArray()
			{
				int intArraySize = 8 + m_payload.Length;
				byte[] theArray = new byte[intArraySize];

				theArray[0] = (byte)(m_uiPacketId);
				theArray[1] = (byte)(m_uiPacketId >> 8);

				theArray[2] = (byte)m_uiChannel;
				theArray[3] = (byte)(m_uiChannel >> 8);

				theArray[4] = (byte)(m_payload.Length);
				theArray[5] = (byte)(m_payload.Length >> 8);

				m_payload.CopyTo(theArray, 6);

				theArray[6 + m_payload.Length] = (byte)(m_uiPacketEnd);
				theArray[7 + m_payload.Length] = (byte)(m_uiPacketEnd >> 8);

				return theArray;
			}
		}	// end SPacket class...

		/// <summary>
		/// Defines the format of a Utility Command
		/// </summary>
		internal class UtilityCommandMessage
		{
			/// <summary>
			/// Mirrors the 20-byte command header, five little-endian 32-bit words for class,
			/// instruction, parameter 1, parameter 2 and data length, followed by m_data.
			/// </summary>
			protected struct SUtilCmd
			{
				public uint m_commandClass;
				public uint m_commandInstruction;
				public uint m_parameter1;
				public uint m_parameter2;
				public uint m_dataLength;

				public byte[] m_data;
			}

			private SUtilCmd m_command;

			/// <summary>
			/// Decodes a utility command from a UtopiaMessage's Data. The buffer must hold 20 bytes
			/// plus the declared data length; with a declared length of 6 the data is bytes 20 to
			/// 25.
			/// </summary>
			public UtilityCommandMessage( byte[] theBuffer )
			{
				m_command.m_commandClass = ((uint)theBuffer[3] << 24) + ((uint)theBuffer[2] << 16) + ((uint)theBuffer[1] << 8) + (uint)theBuffer[0];
				m_command.m_commandInstruction = ((uint)theBuffer[7] << 24) + ((uint)theBuffer[6] << 16) + ((uint)theBuffer[5] << 8) + (uint)theBuffer[4];
				m_command.m_parameter1 = ((uint)theBuffer[11] << 24) + ((uint)theBuffer[10] << 16) + ((uint)theBuffer[9] << 8) + (uint)theBuffer[8];
				m_command.m_parameter2 = ((uint)theBuffer[15] << 24) + ((uint)theBuffer[14] << 16) + ((uint)theBuffer[13] << 8) + (uint)theBuffer[12];
				m_command.m_dataLength = ((uint)theBuffer[19] << 24) + ((uint)theBuffer[18] << 16) + ((uint)theBuffer[17] << 8) + (uint)theBuffer[16];

				m_command.m_data = new byte[m_command.m_dataLength];
				int m = 0;
				for (int k = 20; m < m_command.m_dataLength; k++)
				{
					m_command.m_data[m] = theBuffer[k];
					m++;
				}
			}

			/// <summary>
			/// Builds a command from field values alone; DataLength is zero and Data stays null.
			/// </summary>
			public UtilityCommandMessage(uint uiCla, uint uiIns, uint uiP1, uint uiP2, uint uiLd)
			{
				m_command.m_commandClass = uiCla;
				m_command.m_commandInstruction = uiIns;
				m_command.m_parameter1 = uiP1;
				m_command.m_parameter2 = uiP2;
				m_command.m_dataLength = 0;
			}

			/// <summary>
			/// Casts without checking, so a class number with no member, such as 10, passes through
			/// as an unnamed enum value.
			/// </summary>
			public UtilityCommandClasses CommandClass
			{
				get { return (UtilityCommandClasses)m_command.m_commandClass; }
			}

			public uint CommandInstruction
			{
				get { return m_command.m_commandInstruction; }
			}

			public uint Parameter1
			{
				get { return m_command.m_parameter1; }
			}

			public uint Parameter2
			{
				get { return m_command.m_parameter2; }
			}

			public uint DataLength
			{
				get { return m_command.m_dataLength; }
			}

			public byte[] Data
			{
				get { return m_command.m_data; }
			}
		}	// end UtilityCommandMessage class...

		/// <summary>
		/// Defines the format of a Utility Command Response
		/// </summary>
		internal class UtilityCommandResponse
		{
			/// <summary>
			/// Header of a reply: class, instruction, data length and the length of the status
			/// text, each a 32-bit little-endian word, followed by a fixed 24-byte status field.
			/// </summary>
			public struct SUtilRespHdr
			{
				public uint m_commandClass;
				public uint m_commandInstruction;
				public uint m_lengthOfData;
				public uint m_lengthOfUsrResponse;
				public byte[] m_usrResponse;
			}
			
			private SUtilRespHdr m_responseHeader;
			private byte[] m_data;
			private UtilityCommandMessage m_utilityCommandMessage;

			/// <summary>
			/// Copies class and instruction from the command being answered and fills the 24-byte
			/// status field with the converted USR_CMD_SUCCESSFUL text, storing its length
			/// separately; bytes of the field it does not fill stay zero. With a null command every
			/// field keeps its default, data included.
			/// </summary>
			public UtilityCommandResponse(byte[] ourResponseString, UtilityCommandMessage originalCommandMessage, uint lengthOfWholeResponse)
			{
				if (originalCommandMessage != null)
				{
					m_utilityCommandMessage = originalCommandMessage;
					m_responseHeader.m_commandClass = (uint)m_utilityCommandMessage.CommandClass;
					m_responseHeader.m_commandInstruction = m_utilityCommandMessage.CommandInstruction;
					// GetOutgoingCommandResponse passes responseData.Length here, so this equals
					// the length of m_data.
					m_responseHeader.m_lengthOfData = lengthOfWholeResponse;
					m_data = ourResponseString;

					m_responseHeader.m_usrResponse = new byte[24];

					byte[] responseInBytes = StringManipulation.StringToByteArray("USR_CMD_SUCCESSFUL");
					m_responseHeader.m_lengthOfUsrResponse = (uint)(responseInBytes.Length);
					responseInBytes.CopyTo(m_responseHeader.m_usrResponse, 0);
				}
			}

			/// <summary>
			/// Lays out 16 header bytes, the 24-byte status field and the data: 10 bytes of
			/// response text give a 50-byte array with the data starting at offset 40.
			/// </summary>
			public byte[] ToByteArray()
			{
				int intArraySize = 16 + 24 + m_data.Length;
				byte[] theArray = new byte[intArraySize];

				theArray[0] = (byte)(m_responseHeader.m_commandClass);
				theArray[1] = (byte)(m_responseHeader.m_commandClass >> 8);
				theArray[2] = (byte)(m_responseHeader.m_commandClass >> 16);
				theArray[3] = (byte)(m_responseHeader.m_commandClass >> 24);

				theArray[4] = (byte)(m_responseHeader.m_commandInstruction);
				theArray[5] = (byte)(m_responseHeader.m_commandInstruction >> 8);
				theArray[6] = (byte)(m_responseHeader.m_commandInstruction >> 16);
				theArray[7] = (byte)(m_responseHeader.m_commandInstruction >> 24);

				theArray[8] = (byte)(m_responseHeader.m_lengthOfData);
				theArray[9] = (byte)(m_responseHeader.m_lengthOfData >> 8);
				theArray[10] = (byte)(m_responseHeader.m_lengthOfData >> 16);
				theArray[11] = (byte)(m_responseHeader.m_lengthOfData >> 24);

				theArray[12] = (byte)(m_responseHeader.m_lengthOfUsrResponse);
				theArray[13] = (byte)(m_responseHeader.m_lengthOfUsrResponse >> 8);
				theArray[14] = (byte)(m_responseHeader.m_lengthOfUsrResponse >> 16);
				theArray[15] = (byte)(m_responseHeader.m_lengthOfUsrResponse >> 24);

				m_responseHeader.m_usrResponse.CopyTo(theArray, 16);			// should always append 24-bytes here
				m_data.CopyTo(theArray, 16+24);

				return theArray;
			}
		}	// end UtilityCommandResponse class...

		/// <summary>
		/// Defines the format of an encryption setup header
		/// </summary>
		protected class SEncryptionSetupHdr
		{
			/// <summary>
			/// Holds two 16-bit values, a mode and a key data size; no byte conversion is defined
			/// on this class.
			/// </summary>
			private ushort m_mode;
			private ushort m_keyDataSize;

			public ushort Mode
			{
				get { return m_mode; }
				set { m_mode = value; }
			}

			public ushort KeyDataSize
			{
				get { return m_keyDataSize; }
				set { m_keyDataSize = value; }
			}
		}

		/// <summary>
		/// Each member is one bit of a 32-bit word, so the EEPROM helpers can set one with | and
		/// clear it with &amp; ~ without touching the rest; 0x100, 0x10000 and the top two bits
		/// have no member.
		/// </summary>
		[Flags]
		internal enum EepromMiscFlags : uint		// Enum for miscelaneous flags in EEPROM
		{
			uiFastPrintMask			= 0x00000001,
			uiRfidEnableMask		= 0x00000002,
			uiRibSupplyMask			= 0x00000004,
			uiDebugMask				= 0x00000008,
			uiDisablePrintMask		= 0x00000010,
			uiDisableTransMask		= 0x00000020,
			uiEnableLogging			= 0x00000040,
			uiEthernetDbgMask		= 0x00000080,
			uiMagMask				= 0x00000200,
			uiLamMask				= 0x00000400,
			uiLamTestMask			= 0x00000800,
			uiResinTestMask			= 0x00001000,
			uiExcptnMask			= 0x00002000,
			uiDualHopperMask		= 0x00004000,
			uiHopperSensorMask		= 0x00008000,
			uiDockMask				= 0x00020000,
			uiSmModMask				= 0x00040000,
			uiHidMask				= 0x00080000,
			uiIclassMask			= 0x00100000,
			uiNoMagVerifyMask		= 0x00200000,
			uiMifareMask			= 0x00400000,
			uiEnableDcsOemMode		= 0x00800000,
			uiEnableSecureGuard		= 0x01000000,
			uiEnableKioskMode		= 0x02000000,
			uiDebugRibbon			= 0x04000000,
			uiOk5121Mask			= 0x08000000,
			uiOk5125Mask			= 0x10000000,
			uiDisableUSBSerNum		= 0x20000000
		};
		#endregion public enumerations...

		#region protected enumerations...
		#endregion protected enumerations...

		#region private enumerations...
		#endregion private enumerations...

		#region public properties...
		#endregion public properties...

		#region protected properties...

		/// <summary>
		/// The command-channel packet from the last ParseIncomingCommandBuffer call; its id,
		/// channel and end word are reused for the reply.
		/// </summary>
		protected CUtopiaPrinterEngine.SPacket SPacketCommandChannel
		{
			get { return m_sPacketCommandChannel; }
			set { m_sPacketCommandChannel = value; }
		}

		/// <summary>
		/// The UtopiaMessage from the last incoming buffer, or null after a bad packet or after
		/// disposal.
		/// </summary>
		protected CUtopiaPrinterEngine.UtopiaMessage CommandMessage
		{
			get { return m_commandMessage; }
			set { m_commandMessage = value; }
		}

		protected CUtopiaPrinterEngine.SPacket SPacketDataChannel
		{
			get { return m_sPacketDataChannel; }
			set { m_sPacketDataChannel = value; }
		}

		protected CUtopiaPrinterEngine.UtopiaMessage DataUtopiaMessage
		{
			get { return m_dataUtopiaMessage; }
			set { m_dataUtopiaMessage = value; }
		}

		/// <summary>
		/// Read-only from outside; the private field is set inside ParseIncomingCommandBuffer and
		/// is null while a no-response window holds replies back.
		/// </summary>
		internal CUtopiaPrinterEngine.UtilityCommandMessage CurrentUtilityCommandMessage
		{ 
			get { return m_currentUtilityCommandMessage; } 
		}

		internal CUtopiaPrinterEngine.UtilityCommandResponse CurrentUtilityCommandResponse
		{ 
			get { return m_currentUtilityCommandResponse; } 
			set { m_currentUtilityCommandResponse = value; } 
		}
		
		/// <summary>
		/// Backing word for the MISC_FLAGS instruction; each Enable helper rewrites it through this
		/// property.
		/// </summary>
		internal CUtopiaPrinterEngine.EepromMiscFlags EepromMiscItems
		{
			get { return m_eepromMiscItems; }
			set { m_eepromMiscItems = value; }
		}

		/// <summary>
		/// Length of the current no-response window in milliseconds, at most 30000; zero means no
		/// window is open and every utility request is parsed normally.
		/// </summary>
		internal uint NoResponseMsec
		{
			get { return m_noResponseMsec; }
			set { m_noResponseMsec = value; }
		}

		/// <summary>
		/// Moment the window opened, compared with DateTime.Now on each later utility request.
		/// </summary>
		internal DateTime TimeStartNoResponse
		{
			get { return m_timeStartNoResponse; }
			set { m_timeStartNoResponse = value; }
		}

		#endregion protected properties...

		#region private properties...
		#endregion private properties...

		#region private variables
		private CUtopiaPrinterEngine.SPacket m_sPacketCommandChannel;
		private CUtopiaPrinterEngine.UtopiaMessage m_commandMessage;

		private CUtopiaPrinterEngine.SPacket m_sPacketDataChannel;
		private CUtopiaPrinterEngine.UtopiaMessage m_dataUtopiaMessage;

		private CUtopiaPrinterEngine.UtilityCommandMessage m_currentUtilityCommandMessage;
		/// <summary>
		/// The last command parsed while no window was open; it becomes current again when a window
		/// expires so its reply can be sent then.
		/// </summary>
		private CUtopiaPrinterEngine.UtilityCommandMessage m_savedUtilityCommandMessage;
		private CUtopiaPrinterEngine.UtilityCommandResponse m_currentUtilityCommandResponse;

		/// <summary>
		/// Selected input hopper, 1 or 2, changed only by HOPPER_SELECT.
		/// </summary>
		private int m_inputHopper;
		private CUtopiaPrinterEngine.EepromMiscFlags m_eepromMiscItems;

		private uint m_noResponseMsec;
		private DateTime m_timeStartNoResponse;

		/// <summary>
		/// Set by Dispose(bool) so the cleanup steps run once.
		/// </summary>
		private bool m_isDisposed;
		#endregion private variables

		/// <summary>
		/// Constructor for CUtopiaPrinterEngine class.
		/// </summary>
		public CUtopiaPrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber) : base(printerInformationSource, printerNumber)
		{
			PrinterEngineTrace.TraceInfo("ParallelUtopia.Constructor: initializing state, etc.");
			// Starts on hopper 1, the value RightHopper selects.
			m_inputHopper = 1;
		}

		/// <summary>
		/// EncoderBayStatus function returns the print encoder information.
		/// </summary>
		/// <returns>String that contains the encoder identification.</returns> 
		public string EncoderBayStatus(int whichBay)
		{
			// Builds one bay's entry as "BayN:" followed by "type,status;" for each fitted
			// encoder, always with the idle status; bay 1 covers Mifare and iClass, bay 2 prox and
			// contact. Both encoders of a bay give two entries, and any bay number other than 1 or
			// 2 yields only "BayN:".
			string s;
			s = "Bay" + whichBay.ToString() + ":";

			switch (whichBay)
			{
			case 1:
				if (m_printerInfoSource.CurrentPrinterStatus.HasMifareEncoder)
					s += ((uint)ECardModuleType.eBAY_MIFARE).ToString() + "," + ((uint)ECardModuleStatus.eENC_IDLE).ToString() + ";";
				if (m_printerInfoSource.CurrentPrinterStatus.HasIClassEncoder)
					s += ((uint)ECardModuleType.eBAY_ICLASS).ToString() + "," + ((uint)ECardModuleStatus.eENC_IDLE).ToString() + ";";
				// Checked after the two tests above so the "0,0;" placeholder appears only when
				// neither encoder was listed.
				if (!m_printerInfoSource.CurrentPrinterStatus.HasMifareEncoder && !m_printerInfoSource.CurrentPrinterStatus.HasIClassEncoder)
					s += "0,0" + ";";
				break;
			case 2:
				if (m_printerInfoSource.CurrentPrinterStatus.HasProxEncoder)
					s += ((uint)ECardModuleType.eBAY_PROX).ToString() + "," + ((uint)ECardModuleStatus.eENC_IDLE).ToString() + ";";
				if (m_printerInfoSource.CurrentPrinterStatus.HasContactEncoder)
					s += ((uint)ECardModuleType.eBAY_SMART).ToString() + "," + ((uint)ECardModuleStatus.eENC_IDLE).ToString() + ";";
				if (!m_printerInfoSource.CurrentPrinterStatus.HasProxEncoder && !m_printerInfoSource.CurrentPrinterStatus.HasContactEncoder)
					s += "0,0" + ";";
				break;
			}

			return s;
		}	// end EncoderBayStatus()...


		#region Utility Command functions...		// Note: These are all virtual and should provide reasonably effective defaults

		internal virtual PrinterResponseRequest TestingUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Only instruction 0x0A gets a reply, the same E_CARD_STATUS that SystemUtilityCommand
			// gives for ECARD_STATUS; every other testing instruction yields NoResponse.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;
			uint instruction = utilityCommandMessage.CommandInstruction;
			if (instruction == 0x0A)		// MiscTestCmmd
				responseRequest = PrinterResponseRequest.E_CARD_STATUS;
			return responseRequest;
		}	// end TestingUtilityCommand()...
	
		internal virtual PrinterResponseRequest EepromUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch (utilityCommandMessage.CommandInstruction)
			{
				case (uint)CUtopiaPrinterEngine.EEPROMInstruction.PRINTER_SETTINGS:
					// Parameter1 zero selects the user structure; any nonzero value, not just 1,
					// selects the default one.
					if (utilityCommandMessage.Parameter1 == 0)
						responseRequest = PrinterResponseRequest.USER_STRUCTURE;
					else
						responseRequest = PrinterResponseRequest.DEFAULT_STRUCTURE;
					break;

				case 0x02:
					responseRequest = PrinterResponseRequest.NoResponse;
					break;

				case (uint)CUtopiaPrinterEngine.EEPROMInstruction.GET_FACTORY:
					// Parameter1 values above 4 match no case and leave NoResponse, so no reply is
					// built.
					switch (utilityCommandMessage.Parameter1)
					{
					case 0x00:
					case (uint)CUtopiaPrinterEngine.EEPROMFactoryParameter1.GET_SERIAL_NUMBER:
						PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.EepromUtilityCommand: Get serial number");
						responseRequest = PrinterResponseRequest.DATA_SERIAL_NUMBER;
						break;

					case 0x01:
						PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.EepromUtilityCommand: Get model number");
						responseRequest = PrinterResponseRequest.MODEL_REVISION_INFO;
						break;
					
					case 0x02:
						responseRequest = PrinterResponseRequest.BOARD_REVISION_INFO;
						break;

					case (uint)CUtopiaPrinterEngine.EEPROMFactoryParameter1.GET_VERSION_INFO:
						responseRequest = PrinterResponseRequest.DATA_VERSION_INFO;
						break;
					}
					break;

				case (uint)CUtopiaPrinterEngine.EEPROMInstruction.GET_CARD_COUNT:
					PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.EepromUtilityCommand: EEPROMSettings request");
					responseRequest = PrinterResponseRequest.DATA_CARD_COUNT;
					break;
				
				case (uint)CUtopiaPrinterEngine.EEPROMInstruction.MISC_FLAGS:
				{
					// The reply is EepromFlags whatever Parameter1 holds. Parameter2 equal to 1
					// sets the chosen flag and any other value clears it: Parameter1 4 with
					// Parameter2 1 sets uiMagMask (0x200), while Parameter1 0 or above 15 changes
					// nothing but is still answered.
					responseRequest = PrinterResponseRequest.EepromFlags;
					bool bSet = utilityCommandMessage.Parameter2 == 0x01;
					switch (utilityCommandMessage.Parameter1)
					{
						case 1:	// uiExcptnMask
							EnableExceptionFeed(bSet);
							break;
						case 2:	// uiHopperSensorMask
							EnableHopperCardSensor(bSet);
							break;
						case 3:	// uiDualHopperMask
							EnableDualHopper(bSet);
							break;
						case 4:	// uiMagMask 
							EnableMag(bSet);
							break;
						case 5:	// uiLamMask 
							EnableLam(bSet);
							break;
						case 6:	// uiLamTestMask 
							EnableLamTest(bSet);
							break;
						case 7:	// uiResinTestMask 
							EnableResinTest(bSet);
							break;
						case 8:	// uiDockMask 
							EnableDock(bSet);
							break;
						case 9:	// uiSmModMask 
							EnableSmartMod(bSet);
							break;
						case 10:	// uiHidMask 
							EnableHid(bSet);
							break;
						case 11:	// uiIclassMask
							EnableIclass(bSet);
							break;
						case 12:	// uiMifareMask 
							EnableMifare(bSet);
							break;
						case 13:	// uiEnableDcsOemMode 
							EnableDcsOem(bSet);
							break;
						case 14:	// uiNoMagVerifyMask 
							MagVerify(bSet);
							break;
						case 15:	// uiEnableKioskMode 
							EnableKioskMode(bSet);
							break;
					}
					break;
				}
				default:
					responseRequest = PrinterResponseRequest.NoResponse;
					PrinterEngineTrace.TraceInfo("HDP5000PrinterEngine.EepromUtilityCommand: (UNKNOWN EEPROM COMMAND)");
					break;
			}

			return responseRequest;
		}	// end EepromUtilityCommand()...

		internal virtual PrinterResponseRequest LcdUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Instructions 0, 1 and 2 map to LCD info, a simulated button press and the display
			// bitmap; any other instruction gets no reply.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
			case (uint)LCDInstruction.DUMP_LCD_SCREEN:	// was LCD_GETINFO
				responseRequest = PrinterResponseRequest.LCDInfo;
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.LcdUtilityCommand: LCDInfo request");
				break;
			case 0x01:
				responseRequest = PrinterResponseRequest.SIM_BUTTON_PRESS;
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.LCDUtilityCommand: Simulated Button Press");
				break;
			case 0x02:
				responseRequest = PrinterResponseRequest.LCD_BITMAP;
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.LCDUtilityCommand: Send display bitmap");
				break;
			}
			return responseRequest;
		}	// end LcdUtilityCommand()...

		internal virtual PrinterResponseRequest RfidUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Answered only for GET_MEDIA_INFO with Parameter2 0 (ribbon) or 1 (film);
			// CommandResponseText then fills the reply from the printer's ribbon or film fields.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;
		
			switch(utilityCommandMessage.CommandInstruction)
			{
			case (uint)CUtopiaPrinterEngine.RFIDInstruction.GET_MEDIA_INFO:	// was RFID_GETMEDIAINFO
				switch(utilityCommandMessage.Parameter2)
				{
				case (uint)CUtopiaPrinterEngine.RFIDMediaParameter2.GET_RIBBON_INFO:
					PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.RfidUtilityCommand: DATA_RIBBON request");
					responseRequest = PrinterResponseRequest.DATA_RIBBON;
					break;
				case (uint)CUtopiaPrinterEngine.RFIDMediaParameter2.GET_FILM_INFO:
					PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.RfidUtilityCommand: DATA_FILM request");
					responseRequest = PrinterResponseRequest.DATA_FILM;
					break;
				}
				break;
			}

			return responseRequest;
		}	// end RfidUtilityCommand()...

		internal virtual PrinterResponseRequest SetupMenusUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Starts from NoResponse, which GET_SECURE_TOKEN and unknown instructions keep, so
			// those get no reply at all.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
			case (uint)CUtopiaPrinterEngine.SetupMenusInstruction.GET_DEVICE_CONFIG:	// was SETUP_MENUS_GETDEVICECONFIG
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.SetupMenusUtilityCommand: SecureMarkStatus request");
				responseRequest = PrinterResponseRequest.GetInstalledOptions;
				break;
			case 0x02:
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.SetupMenusUtilityCommand: Self Test request");
				// Self test is acknowledged with JUST_OK unless Parameter1 is 0x09, which asks for
				// SELF_TEST_ERASE instead.
				responseRequest = PrinterResponseRequest.JUST_OK;
				switch(utilityCommandMessage.Parameter1)
				{
				case 0x09:
					responseRequest = PrinterResponseRequest.SELF_TEST_ERASE;
					break;
				}
				break;
			case (uint)CUtopiaPrinterEngine.SetupMenusInstruction.PASSWORD:
				responseRequest = PrinterResponseRequest.JUST_OK;
				break;
			case 0x06:
				responseRequest = PrinterResponseRequest.JUST_OK;
				break;
			case 0x07:
				responseRequest = PrinterResponseRequest.JUST_OK;
				break;
			case 0x09:
				responseRequest = PrinterResponseRequest.JUST_OK;
				break;
			case (uint)CUtopiaPrinterEngine.SetupMenusInstruction.GET_LANGUAGE_DISPLAYED:	// was SETUP_MENUS_LANGUAGE_DISPLAYED
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.SetupMenusUtilityCommand: Get LCD Language Setting request");
				responseRequest = PrinterResponseRequest.GetLanguageDisplayed;
				break;
			case (uint)CUtopiaPrinterEngine.SetupMenusInstruction.GET_SECURE_TOKEN:
				break;
			default:
				// should log error message here, and return NoResponse
				PrinterEngineTrace.TraceInfo("HDP5000PrinterEngine.SetupMenusUtilityCommand: (UNKNOWN SETUP MENUS COMMAND)");
				break;
			}
			return responseRequest;
		}	// end SetupMenusUtilityCommand()...

		internal PrinterResponseRequest ApduUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
			case 0x02:
				responseRequest = PrinterResponseRequest.SOLENOID_OPEN;
				// Instruction 0x02 opens a no-response window of Parameter2 milliseconds, capped
				// at 30000, so 45000 gives a 30000 ms window and 0 opens none. This command is
				// still answered with SOLENOID_OPEN, but ParseIncomingCommandBuffer holds back
				// replies to later requests until the window passes.
				uint uiNoResponseTimeout = utilityCommandMessage.Parameter2;
				if (uiNoResponseTimeout > 30000)
					uiNoResponseTimeout = 30000;
				NoResponseMsec = uiNoResponseTimeout;
				TimeStartNoResponse = DateTime.Now;
				break;
			case 0x03:
				// j is the declared data length; the LCD text branches run only when Parameter1 is
				// 0.
				int j = (int)utilityCommandMessage.DataLength;
				if(utilityCommandMessage.Parameter1 == 0)
				{
					switch(utilityCommandMessage.Parameter2)
					{
					case 0x01:		// Internal Codes to transition to Single Line LCD Mode
						if(j <= 20)
						{
							byte[] tempByteArray = new byte[j-4];	// store message without binary prefix in temporary byte array
							System.Array.Copy(utilityCommandMessage.Data, 4, tempByteArray, 0, j-4);
							m_lcdDisplay[0] = System.Text.Encoding.ASCII.GetString(tempByteArray);	// convert byte array to String, and store in m_lcdDisplay
						}
						responseRequest = PrinterResponseRequest.LCD_SINGLE_LINE;
						break;
					case 0x02:		// Internal Codes to transition to Dual Line LCD Mode
					{
						// intNullAt becomes the index of the first zero byte, or j when there is
						// none; with 10 data bytes and a zero at index 5 it is 5.
						int intNullAt = 0;
						for(; intNullAt < j; intNullAt++)
						{
							if(utilityCommandMessage.Data[intNullAt] == 0)
								break;	// end of string
						}

						if(intNullAt <= 16)
						{
							byte[] tempByteArray1 = new byte[intNullAt];	//move 1st chunk of string to display string
							System.Array.Copy(utilityCommandMessage.Data, 1, tempByteArray1, 0, intNullAt);
							m_lcdDisplay[0] = System.Text.Encoding.ASCII.GetString(tempByteArray1);
						}
						if((j - intNullAt) <= 16)
						{
							byte[] tempByteArray2 = new byte[ j-intNullAt];	//move 2nd chunk of string to display string
							System.Array.Copy(utilityCommandMessage.Data, intNullAt, tempByteArray2, 0, (j - intNullAt));
							m_lcdDisplay[1] = System.Text.Encoding.ASCII.GetString(tempByteArray2);
						}

						responseRequest = PrinterResponseRequest.LCD_DUAL_LINE;
						break;
					}
					}
				}
				break;
			}
			return responseRequest;
		}	// end ApduUtilityCommand()...


		internal virtual PrinterResponseRequest CardHandlerUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Only HOPPER_SELECT is answered, always with DATA_HOPPER_SELECT, even when Parameter1
			// matches no hopper and nothing changes.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
			case (uint)CardHandlerSubControllerInstruction.HOPPER_SELECT:
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.CardHandlerUtilityCommand: DATA_HOPPER_SELECT request");
				switch(utilityCommandMessage.Parameter1)
				{
				case (uint)HopperSelectedType.None:
					ExceptionFeed = false;
					// None swaps hoppers, 1 becoming 2 and 2 becoming 1, and switches exception
					// feed off.
					if(m_inputHopper == 1) 
						m_inputHopper = 2;
					else
						m_inputHopper = 1;
					break;
				case (uint)HopperSelectedType.LeftHopper:
					// LeftHopper maps to hopper 2 and RightHopper to hopper 1.
					m_inputHopper = 2;
					ExceptionFeed = false;
					break;
				case (uint)HopperSelectedType.RightHopper:
					m_inputHopper = 1;
					ExceptionFeed = false;
					break;
				case (uint)HopperSelectedType.ExceptionFeed:
					// Exception feed leaves m_inputHopper unchanged.
					ExceptionFeed = true;
					break;
				}
				responseRequest = PrinterResponseRequest.DATA_HOPPER_SELECT;
				break;
			}
			return responseRequest;
		}	// end CardHandlerUtilityCommand()...
	
		internal virtual PrinterResponseRequest MagEncoderUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Instruction 1 asks for a read of the stripe and 0 for the stored track data; other
			// instructions get no reply.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{

			case (uint)MagEncoderSubControllerInstruction.READ_MAG_DATA:
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine: READ_MAG_DATA request");
				responseRequest = PrinterResponseRequest.DATA_MAG_READ_STRIP;
				break;
			case (uint)MagEncoderSubControllerInstruction.GET_MAG_DATA:
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine: GET_MAG_DATA request");
				responseRequest = PrinterResponseRequest.DATA_MAG_DATA;
				break;
			}
			return responseRequest;
		}	// end MagEncoderUtilityCommand()...

		internal virtual PrinterResponseRequest RibbonHandlerUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Every instruction, CALIBRATE_RIBBON included, returns NoResponse, so no reply packet
			// is built.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
			case (uint)RibbonHandlerSubControllerInstruction.CALIBRATE_RIBBON:
				break;
			}

			return responseRequest;
		}	// end RibbonHandlerUtilityCommand()...

		internal virtual PrinterResponseRequest LaminatorUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Unknown instructions are traced and left at NoResponse.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
				// Get the laminator's film type settings
				case (uint)LaminatorInstruction.GET_ALL_LAM_INFO:
				{
					if (utilityCommandMessage.Parameter1 == 0)		// Parameter1 == 0 => user divs; == 1 => default divs
						responseRequest = PrinterResponseRequest.LAM_USER_STRUCTURE;
					else
						responseRequest = PrinterResponseRequest.LAM_DEFAULT_STRUCTURE;

					break;
				}
				// Get the laminator's auto-detect parameters
				case (uint)LaminatorInstruction.GET_LAMINATE_FILM_INFO:
				{

					// Send back the autodetect values
					responseRequest = (PrinterResponseRequest)((uint)PrinterResponseRequest.DATA_LAMINATE_0 + utilityCommandMessage.Parameter2);
					// The request set just above is DATA_LAMINATE_0 plus Parameter2 as a number:
					// Parameter2 0 yields DATA_LAMINATE_0 itself and larger values select later
					// members by value. CommandResponseText builds text only for DATA_LAMINATE_0
					// and DATA_LAMINATE_1, and gives any other value empty text.
					PrinterEngineTrace.TraceInfo("CUtopiaPrinterEngine.LaminatorUtilityCommand: DATA_LAMINATE{0} request", utilityCommandMessage.Parameter2.ToString());
					break;
				}
				default:
				{
					PrinterEngineTrace.TraceInfo("CUtopiaPrinterEngine.LaminatorUtilityCommand: (UNKNOWN LAMINATOR COMMAND)");
					break;
				}
			}

			return responseRequest;
		}	// end LaminatorUtilityCommand()...

		internal virtual PrinterResponseRequest ArmstrongUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Always NoResponse: Armstrong commands are accepted and never answered.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			return responseRequest;
		}	// end ArmstrongUtilityCommand()...

		internal virtual PrinterResponseRequest SystemUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			switch(utilityCommandMessage.CommandInstruction)
			{
			case (uint)CUtopiaPrinterEngine.SystemSelfTestInstruction.ECARD_STATUS:
				responseRequest = PrinterResponseRequest.E_CARD_STATUS;
				break;
			case (uint)CUtopiaPrinterEngine.SystemSelfTestInstruction.GET_PRINT_QUEUE_STATUS:
				responseRequest = PrinterResponseRequest.GET_JOBS_IN_PRINTER;
				break;

			case (uint)CUtopiaPrinterEngine.SystemSelfTestInstruction.STATUS:
				// STATUS answers ErrorStatus for Parameter1 0 and 1 alike; other Parameter1 values
				// get no reply.
				switch(utilityCommandMessage.Parameter1)
				{
				case (uint)CUtopiaPrinterEngine.SystemSelfTestStatusParameter1.GET_PRINTER_SETTINGS:
					PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.SystemUtilityCommand: Printer Settings request");
					responseRequest = PrinterResponseRequest.ErrorStatus;
					break;
				
				case (uint)CUtopiaPrinterEngine.SystemSelfTestStatusParameter1.GET_PRINTER_STATUS:
					PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.SystemUtilityCommand: Printer Status request");
					responseRequest = PrinterResponseRequest.ErrorStatus;
					break;
				}
				break;
			case (uint)CUtopiaPrinterEngine.SystemSelfTestInstruction.CANCEL_PRINT_JOB:
				// The page-canceled event for the page currently being received is fired here,
				// during parsing, not when a reply is built.
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.SystemUtilityCommand: DATA_CANCEL request");
				responseRequest = PrinterResponseRequest.NoResponse;	// set to this value so ParseIncomingCommandBuffer()
																		// will ultimately 'eat' this request (rather than
																		// talk about it w/SimPrinter) because Canceling
																		// MY print job will have occured in ProcessDataBuffer()
																		// just by the fact that HOST asked us to cancel it...
				m_dataProcessor.FirePageCanceled(new PrinterPageCanceledEventArgs(m_activeRxingPage));
				break;

			default:
				PrinterEngineTrace.TraceInfo("CUtopiaPrinterEngine.SystemUtilityCommand: (UNKNOWN SYSTEM COMMAND)");
				break;
			}
			return responseRequest;
		}	// end SystemUtilityCommand()...

		/// <summary>
		/// This function takes the UtilityCommandMessage and converts it into the correct response.
		/// </summary>
		/// <param name="utilityCommandMessage">Command to parse.</param>
		internal virtual PrinterResponseRequest ParseUtilityCommand(UtilityCommandMessage utilityCommandMessage)
		{
			// Dispatches on the command class. Sensors and ECard are answered directly, while the
			// listed motor and sub-controller classes and any class number without a member leave
			// the switch with NoResponse.
			PrinterResponseRequest responseRequest = PrinterResponseRequest.NoResponse;

			PrinterEngineTrace.TraceInfo("CUtopiaPrinterEngine.ParseUtilityCommand: Command Class:{0}, Instruction:{1}, Parm1:{2}, Parm2:{3}", ((uint)utilityCommandMessage.CommandClass).ToString(), utilityCommandMessage.CommandInstruction.ToString(), utilityCommandMessage.Parameter1.ToString(), utilityCommandMessage.Parameter2.ToString());
		
			switch (utilityCommandMessage.CommandClass)
			{
			case UtilityCommandClasses.Testing:
				responseRequest = TestingUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.Sensors:
				responseRequest = PrinterResponseRequest.SENSOR_STATES;
				break;

			case UtilityCommandClasses.EEPROM:
				responseRequest = EepromUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.LCD:
				responseRequest = LcdUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.RFID:
				responseRequest = RfidUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.SetupMenus:
				responseRequest = SetupMenusUtilityCommand(utilityCommandMessage);
				break;

			// ApduUtilityCommand is the one handler here that is not virtual, so a subclass cannot
			// replace it.
			case UtilityCommandClasses.Apdu:
				responseRequest = ApduUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.CardHandlerSubController:
				responseRequest = CardHandlerUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.MagEncoderSubController:
				responseRequest = MagEncoderUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.RibbonHandlerSubController:
				responseRequest = RibbonHandlerUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.ECard:
				responseRequest = PrinterResponseRequest.JUST_OK;
				break;

			case UtilityCommandClasses.Laminator:
				responseRequest = LaminatorUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.Armstrong:
				responseRequest = ArmstrongUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.SystemSelfTests:
				responseRequest = SystemUtilityCommand(utilityCommandMessage);
				break;

			case UtilityCommandClasses.DCMotors:
				break;
			case UtilityCommandClasses.StepperMotors:
				break;
			case UtilityCommandClasses.Combinations:
				break;
			case UtilityCommandClasses.FlipperTableSubController:
				break;
			case UtilityCommandClasses.PanelPrinterSubController:
				break;
			case UtilityCommandClasses.ImageTransferSubController:
				break;
			case UtilityCommandClasses.OutputStackerSubController:
				break;
			}

			return responseRequest;
		}	// end ParseUtilityCommand()...
		#endregion Utility Command functions...

		/// <summary>
		/// This function parses an incoming command buffer and determines the correct response.
		/// </summary>
		/// <param name="theBuffer">Command to parse.</param>
		void IPrinterEmulatorPrivate.ParseIncomingCommandBuffer(byte[] theBuffer, ref bool wasCancelCommand)
		{
			// The packet is kept in m_sPacketCommandChannel because GetOutgoingCommandResponse
			// copies its id, channel and end word into the reply.
			m_sPacketCommandChannel = new CUtopiaPrinterEngine.SPacket(theBuffer, 3);	// HD comm's parse method currently sets startingIndex to 3
			if (m_sPacketCommandChannel.Valid)
			{
				// An empty payload gives NoPayload and a short one Error, and both reach the
				// default branch below.
				m_commandMessage = new CUtopiaPrinterEngine.UtopiaMessage(m_sPacketCommandChannel.Payload);
			}
			else	// bad s-packet
			{
				PrinterEngineTrace.Level = TraceEventType.Warning;
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.ParseIncomingCommandBuffer: Bad S-Packet");
				// Clearing the message makes GetOutgoingCommandResponse return null for this
				// buffer; m_lastRequestThisPacket keeps its earlier value.
				m_commandMessage = null;
			}

			if (m_commandMessage != null)
			{
				switch (m_commandMessage.MessageType)
				{
				case CUtopiaPrinterEngine.UtopiaMessageTypes.UtilityCommandRequest:
				{
					// While a no-response window is open the incoming request is not decoded at
					// all.
					if(NoResponseMsec != 0)
					{
						DateTime curTime = DateTime.Now;
						TimeSpan timeDif = curTime - TimeStartNoResponse;
						uint timeDifUint = (uint)timeDif.TotalMilliseconds;
						// Once more than NoResponseMsec have passed, the window closes and the
						// command that opened it becomes current again with its saved request, so
						// this request is answered with that earlier reply. With a 30000 ms
						// window, a request after 10 s gets no reply and one after 31 s gets the
						// saved reply.
						if(timeDifUint > NoResponseMsec)
						{
							NoResponseMsec = 0;
							m_currentUtilityCommandMessage = m_savedUtilityCommandMessage;
							m_lastRequestThisPacket = m_savedLastRequestThisPacket;
						}
						else
						{
							// Inside the window both are cleared so GetOutgoingCommandResponse
							// builds nothing.
							m_currentUtilityCommandMessage = null;
							m_lastRequestThisPacket = PrinterResponseRequest.NoResponse;
						}
					}
					else
					{
						// Normal path: decode the command, choose the reply and save both for a
						// later window expiry. If ParseUtilityCommand opens a window itself, the
						// saved pair is that window's own command and request.
						m_currentUtilityCommandMessage = new CUtopiaPrinterEngine.UtilityCommandMessage(m_commandMessage.Data);
						m_savedUtilityCommandMessage = m_currentUtilityCommandMessage;
						m_lastRequestThisPacket = ParseUtilityCommand(m_currentUtilityCommandMessage);
						m_savedLastRequestThisPacket = m_lastRequestThisPacket;
					}
					break;

					}	// end UtilityCommandRequest...
				default:
					// Other message types are only traced; the previous value stays in
					// m_lastRequestThisPacket.
					PrinterEngineTrace.Level = TraceEventType.Warning;
					PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.ParseIncomingCommandBuffer: NOT A UTILITY MESSAGE");
					break;
				}
			}

			// wasCancelCommand is only ever set to true here, so otherwise the caller's value
			// stands.
			if (m_lastRequestThisPacket == PrinterResponseRequest.DATA_CANCEL)	// This test replaces what lastRequestThisPacket was used for...
				wasCancelCommand = true;
		}	// end ParseIncomingCommandBuffer()...

		/// <summary>
		/// This function builds the reply to the current utility command: a UtilityCommandResponse inside a
		/// UtopiaMessage inside an SPacket on the command channel. NoResponse gets no reply.
		/// </summary>
		System.Collections.ArrayList IPrinterEmulatorPrivate.GetOutgoingCommandResponse()
		{
			// Returns null, not an empty list, when there was no utility request, when a
			// no-response window held the command back or when the chosen request is NoResponse.
			if (m_commandMessage == null || m_commandMessage.MessageType != CUtopiaPrinterEngine.UtopiaMessageTypes.UtilityCommandRequest
				|| m_currentUtilityCommandMessage == null || m_lastRequestThisPacket == PrinterResponseRequest.NoResponse)
			{
				PrinterEngineTrace.TraceInfo("UtopiaPrinterEngine.GetOutgoingCommandResponse: No response");
				return null;
			}

			// The text comes from the printer status through CommandResponseText and may be empty,
			// in which case the reply still goes out with zero data bytes.
			byte[] responseData = StringManipulation.StringToByteArray(CommandResponseText(m_lastRequestThisPacket));
			m_currentUtilityCommandResponse = new CUtopiaPrinterEngine.UtilityCommandResponse(responseData, m_currentUtilityCommandMessage, (uint)responseData.Length);

			// Rebuilding from the command's own bytes keeps its reserved word; only the type and
			// data are replaced.
			CUtopiaPrinterEngine.UtopiaMessage responseMessage = new CUtopiaPrinterEngine.UtopiaMessage(m_commandMessage.ToByteArray());
			responseMessage.MessageType = CUtopiaPrinterEngine.UtopiaMessageTypes.UtilityCommandResponse;
			responseMessage.Data = m_currentUtilityCommandResponse.ToByteArray();

			// Parsing the command packet's bytes from offset 0 copies its id, channel and end
			// word; the payload is then swapped and ToByteArray writes the new length. Worked
			// through, 10 bytes of text make a 50-byte response, a 58-byte message and a 66-byte
			// packet.
			CUtopiaPrinterEngine.SPacket responsePacket = new CUtopiaPrinterEngine.SPacket(m_sPacketCommandChannel.ToByteArray());
			responsePacket.Payload = responseMessage.ToByteArray();

			// When a list is returned it holds exactly one packet.
			System.Collections.ArrayList responses = new System.Collections.ArrayList();
			responses.Add(responsePacket.ToByteArray());
			return responses;
		}	// end GetOutgoingCommandResponse()...

		/// <summary>
		/// CommandResponseText returns, as text, what the request asks for; nothing where no value is held.
		/// </summary>
		private string CommandResponseText(PrinterResponseRequest request)
		{
			// me reaches CardCount and ErrorStatus through the IPrinterEmulatorPrivate interface.
			IPrinterEmulatorPrivate me = this;
			Garderio.Emulators.PrinterInstanceConfiguration.PrinterMutualConfig printer = m_printerInfoSource.CurrentPrinterStatus;

			// Requests without a case here, such as LCD, hopper or sensor replies, get empty text.
			switch (request)
			{
			case PrinterResponseRequest.DATA_RIBBON:
				return ResponseFields(printer.RibbonType, printer.RibbonGenericPartNumber, printer.RibbonSecureMarkPartNumber, printer.RibbonRemainingPercent);
			case PrinterResponseRequest.DATA_FILM:
				return ResponseFields(printer.FilmType, printer.FilmGenericPartNumber, printer.FilmRemainingPercent);
			// Both laminate requests return the same three lamination fields.
			case PrinterResponseRequest.DATA_LAMINATE_0:
			case PrinterResponseRequest.DATA_LAMINATE_1:
				return ResponseFields(printer.LaminationType, printer.LaminationGenericPartNumber, printer.LaminationRemainingPercent);
			case PrinterResponseRequest.DATA_VERSION_INFO:
				return ResponseFields(printer.FirmwareVersion);
			case PrinterResponseRequest.MODEL_REVISION_INFO:
				return ResponseFields(printer.Model);
			case PrinterResponseRequest.GetInstalledOptions:
				// The two bay strings are joined directly, giving "Bay1:0,0;Bay2:0,0;" when no
				// encoder is fitted.
				return EncoderBayStatus(1) + EncoderBayStatus(2);
			case PrinterResponseRequest.DATA_CARD_COUNT:
				return ResponseFields(me.CardCount);
			case PrinterResponseRequest.ErrorStatus:
				// The error status is sent as its integer value.
				return ResponseFields((int)me.ErrorStatus);
			default:
				return "";
			}
		}	// end CommandResponseText()...

		// The fields separated by ';', or nothing when the first one holds no value
		private static string ResponseFields(params object[] values)
		{
			// An empty or null first field blanks the whole reply, so no ribbon type means no
			// ribbon data; later null fields become empty, so ("X", null, 75) gives "X;;75".
			if (values[0] == null || values[0].ToString().Length == 0)
				return "";
			return string.Join(";", values);
		}

		#region EEPROM MiscItem helper functions...
		/// <summary>
		/// Sets or clears only uiExcptnMask (0x2000), reached through MISC_FLAGS with Parameter1 1,
		/// and leaves every other bit of EepromMiscItems as it was; the helpers below follow the
		/// same pattern for their own flag.
		/// </summary>
		internal void EnableExceptionFeed(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiExcptnMask;				// EEPROM_ENABLE_FLAG
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiExcptnMask);			// EEPROM_DISABLE_FLAG
		}

		/// <summary>
		/// Sets or clears uiHopperSensorMask (0x8000), reached with Parameter1 2.
		/// </summary>
		internal void EnableHopperCardSensor(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiHopperSensorMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiHopperSensorMask);
		}

		/// <summary>
		/// Sets or clears uiDualHopperMask (0x4000), reached with Parameter1 3.
		/// </summary>
		internal void EnableDualHopper(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiDualHopperMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiDualHopperMask);
		}

		/// <summary>
		/// Sets or clears uiMagMask (0x200), reached with Parameter1 4.
		/// </summary>
		internal void EnableMag(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiMagMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiMagMask);
		}

		/// <summary>
		/// Sets or clears uiLamMask (0x400), reached with Parameter1 5.
		/// </summary>
		internal void EnableLam(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiLamMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiLamMask);
		}

		/// <summary>
		/// Sets or clears uiLamTestMask (0x800), reached with Parameter1 6.
		/// </summary>
		internal void EnableLamTest(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiLamTestMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiLamTestMask);
		}

		/// <summary>
		/// Sets or clears uiResinTestMask (0x1000), reached with Parameter1 7.
		/// </summary>
		internal void EnableResinTest(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiResinTestMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiResinTestMask);
		}

		/// <summary>
		/// Sets or clears uiDockMask (0x20000), reached with Parameter1 8.
		/// </summary>
		internal void EnableDock(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiDockMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiDockMask);
		}

		/// <summary>
		/// Sets or clears uiSmModMask (0x40000), reached with Parameter1 9.
		/// </summary>
		internal void EnableSmartMod(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiSmModMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiSmModMask);
		}

		/// <summary>
		/// Sets or clears uiHidMask (0x80000), reached with Parameter1 10.
		/// </summary>
		internal void EnableHid(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiHidMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiHidMask);
		}


		/// <summary>
		/// Sets or clears uiIclassMask (0x100000), reached with Parameter1 11.
		/// </summary>
		internal void EnableIclass(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiIclassMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiIclassMask);
		}

		/// <summary>
		/// Sets or clears uiMifareMask (0x400000), reached with Parameter1 12.
		/// </summary>
		internal void EnableMifare(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiMifareMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiMifareMask);
		}

		/// <summary>
		/// Sets or clears uiEnableDcsOemMode (0x800000), reached with Parameter1 13.
		/// </summary>
		internal void EnableDcsOem(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiEnableDcsOemMode;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiEnableDcsOemMode);
		}

		/// <summary>
		/// A true bSet sets the uiNoMagVerifyMask bit (0x200000) and false clears it; reached with
		/// Parameter1 14.
		/// </summary>
		internal void MagVerify(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiNoMagVerifyMask;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiNoMagVerifyMask);
		}

		/// <summary>
		/// Sets or clears uiEnableKioskMode (0x2000000), reached with Parameter1 15.
		/// </summary>
		internal void EnableKioskMode(bool bSet)
		{
			if (bSet)
				EepromMiscItems = EepromMiscItems | EepromMiscFlags.uiEnableKioskMode;
			else
				EepromMiscItems = EepromMiscItems & (~EepromMiscFlags.uiEnableKioskMode);
		}
		#endregion EEPROM MiscItem helper functions...

		#region IDisposable members...

		/// <summary>
		/// Must have!
		/// </summary>
		public override void Dispose()
		{
			Dispose(true);
			base.Dispose();
		}

		/// <summary>
		/// Let's do something useful in here
		/// </summary>
		/// <param name="disposing">Whether we want to continue trw-ing Dispose</param>
		protected override void Dispose(bool disposing)
		{
			// m_isDisposed lets the cleanup run once; repeated calls skip it but still pass on to
			// base.Dispose(disposing).
			if (!m_isDisposed)
			{
				if (disposing) 
				{
					// protected objects that override base DisposeManagedObjects()...
					DisposeManagedObjects();
				}
				// protected objects that override abase DisposeUnmanagedObjects()... 
				DisposeUnmanagedObjects();

				m_isDisposed = true;
			}
			base.Dispose(disposing);
		}
		
		
		// overridden method for trw'ing objects held by this (i.e. NOT by base class)	
		protected override void DisposeUnmanagedObjects() 
		{
			// nothing to do here...
		}	

		// overridden method for trw'ing objects held by this (i.e. NOT by base class)	
		protected override void DisposeManagedObjects() 
		{
			// Dropping the reference makes a later GetOutgoingCommandResponse return null.
			if (m_commandMessage != null)
				m_commandMessage = null;

		}	// end DisposeManagedObjects()...
		
		#endregion IDisposable members...

	}	// end CUtopiaPrinterEngine class...
}	// end namespace PrinterEmulators...
