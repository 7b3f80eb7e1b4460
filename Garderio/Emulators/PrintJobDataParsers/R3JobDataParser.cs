/*
 * Uses the same framing as the Armstrong parser: bytes are matched against 'F', a letter 's', 'g'
 * or 'a', a channel of 0 or 1 and a zero byte, then a two-byte size. The frame body is collected
 * across calls in inherited state. Each completed frame becomes an SPacket whose payload is added
 * to the stream buffer, which is parsed and removed when m_dataStreamEnd is non-zero. Top-of-form
 * offsets convert at four units per line.
 */
using System;

namespace Garderio.Emulators.PrintJobDataParsers
{
	public class R3JobDataParser : UtopiaJobDataParser, IPrinterJobDataParserPublic, IDisposable
	{
		private const int m_bitsPerByte = 8;

		public R3JobDataParser() : base()
		{
			// These are set after base() runs, so they override any values the base constructor
			// gave.
			m_printHeadStartLeft = 107;
			m_printHeadStartRight = 0;
			m_linesPerPage = 1035;
		}

		/// <summary> This method should process messages that we are not interested in
		///                                                                         . </summary>
		/// <remarks> for R3, we are interested in all spackets, so we should not be fastforwarding </remarks>
		/// <param name="spacket"> The spacket. </param>
		/// <returns> true if it succeeds, false if it fails. </returns>
		private bool PreProcessMessage(SPacket spacket)
		{
			// Returns false for every packet, so none is held back from AddStreamData.
			bool processed = false;

			return processed;
		}

		/// <summary>
		/// Hidden with new rather than overridden, so which version runs depends on the static type
		/// of the reference used.
		/// </summary>
		public new void ParseIncomingDataBuffer(byte[] inputBuffer)
		{
			byte tmpByte;
			int dataIndex = 0;
			SaveInputBuffer(inputBuffer);
			for (dataIndex = 0; dataIndex < inputBuffer.Length; dataIndex++)
			{
				tmpByte = inputBuffer[dataIndex];

				switch (m_dataSPacketState)
				{
					case SPACKET_PARSE_STATES.SPACKET_PARSE_START_1:
						// Bytes before an 'F' are discarded; the packet id takes 'F' as its low
						// byte and the next letter as its high byte.
						if (tmpByte == 'F')
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_2;
							m_dataSPacketId = tmpByte;
						}
						break;

					case SPACKET_PARSE_STATES.SPACKET_PARSE_START_2:
						if (tmpByte == 's' || tmpByte == 'g')
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_1;
							m_dataSPacketId += (UInt16)((UInt16)tmpByte << 8);
						}
						else if (tmpByte == 'a')
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_1;
							m_dataSPacketId += (UInt16)((UInt16)tmpByte << 8);
						}
						else
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
						}
						break;

					case SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_1:
						// A rejected byte restarts the search at the following byte, so the bytes
						// 'F','F','s' yield no frame because the second 'F' is consumed by the
						// reset.
						if (tmpByte == 0 || tmpByte == 1)
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_2;
							m_dataSPacketChannel = tmpByte;
						}
						else
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
						break;

					case SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_2:
						if (tmpByte == 0)
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_1;
						}
						else
						{
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
						}
						break;

					case SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_1:
						m_dataSPacketSize = tmpByte;
						m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_2;
						break;

					case SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_2:
						m_dataSPacketSize += (UInt16)((UInt16)tmpByte << 8);
						m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_REST;
						// The array is sized from the 12-bit length plus 8, while bytes 4 and 5
						// record the size as received.
						m_dataToBeSpacketed = new byte[(m_dataSPacketSize & 0xFFF) + 8];
						m_dataToBeSpacketed[0] = (byte)m_dataSPacketId;
						m_dataToBeSpacketed[1] = (byte)(m_dataSPacketId >> 8);
						m_dataToBeSpacketed[2] = (byte)m_dataSPacketChannel;
						m_dataToBeSpacketed[3] = 0;
						m_dataToBeSpacketed[4] = (byte)(m_dataSPacketSize);
						m_dataToBeSpacketed[5] = (byte)(m_dataSPacketSize >> 8);

						m_dataSPacketIndex = 6;
						m_dataSPacketSize &= 0xFFF;
						break;

					case SPACKET_PARSE_STATES.SPACKET_PARSE_REST:
						m_dataToBeSpacketed[m_dataSPacketIndex] = tmpByte;
						m_dataSPacketIndex++;
						// Done when the index reaches length + 8, which is two bytes past the
						// payload after the six header bytes; a zero length still waits for two
						// bytes.
						if (m_dataSPacketIndex == (m_dataSPacketSize + 8))
						{
							m_sPacketDataChannel = new SPacket(m_dataToBeSpacketed);

							if (!PreProcessMessage(m_sPacketDataChannel))
							{
								AddStreamData(m_sPacketDataChannel.Payload, m_dataSPacketSize);
								if (m_dataStreamEnd != 0)
								{
									if (ParseStreamData() == true)
									{
										// SaveInputBuffer runs again with the whole buffer when
										// ParseStreamData reports true.
										SaveInputBuffer(inputBuffer);
									}
									RemoveStreamData();
								}
							}

							m_dataSPacketIndex = 0;
							m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
						}
						break;
				}
			}
		}

		/// <summary> Converts the tof offset to lines. </summary>
		/// <remarks> each line of Y,M,C requires 14316 bytes.  to make 18816, or 4 lines, overlap is 29 bytes </remarks>
		/// <returns> The given data converted to a int. </returns>
		internal override int ConvertTOFOffsetToLines(UtopiaJobDataParser.PanelHeaderSection panelHeader)
		{
			// Integer division drops the remainder, so 7 gives 1 line.
			return panelHeader.PanelTofOffset / 4;
		}
	}
}
