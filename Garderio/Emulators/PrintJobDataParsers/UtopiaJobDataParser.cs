using System;
using System.Drawing;
using System.Text;

namespace Garderio.Emulators.PrintJobDataParsers 
{
    /// <summary>
    /// Fills state declared outside this file (m_activeRxingDocument, m_activeRxingCard,
    /// m_activeRxingPage, m_linesPerPage, m_printHeadStartLeft and m_printHeadStartRight,
    /// m_lineNumber, m_bytesThisLine, m_rasterPointer, m_magData). Parse progress lives in instance
    /// fields, so one instance follows one job stream at a time and must be fed that stream's
    /// buffers in order.
    /// </summary>
    public class UtopiaJobDataParser : GenericPrintJobDataParser, IPrinterJobDataParserPublic
	{
        /// <summary>
        /// Capacity of m_dataStream. Each packet payload is at most 0x0FFF (4095) bytes and the
        /// buffer is emptied after every packet, so one payload always fits.
        /// </summary>
        private const int m_dataStreamSize = 16384;
        /// <summary>
        /// Counts raster lines written while the current panel is fluorescent, including repeats
        /// and blank top-of-form lines; reset to zero by each job information section.
        /// </summary>
        private int m_fLineNumber;
        /// <summary>
        /// Framing state for ParseIncomingDataBuffer. It starts by looking for the first marker
        /// byte and returns there after each complete or rejected packet header.
        /// </summary>
        protected SPACKET_PARSE_STATES m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
        /// <summary>
        /// Packet id being assembled: the first marker byte goes in the low half and the second
        /// marker byte in the high half.
        /// </summary>
        protected ushort m_dataSPacketId;
        protected ushort m_dataSPacketChannel;
        /// <summary>
        /// Size word from the packet header. Once the header is complete, only its low 12 bits are
        /// kept and used as the payload length.
        /// </summary>
        protected ushort m_dataSPacketSize;
        /// <summary>
        /// The whole packet being collected: six header bytes, the payload and two trailing bytes.
        /// </summary>
        protected byte[] m_dataToBeSpacketed;
        /// <summary>
        /// Next write position in m_dataToBeSpacketed; it is 6 right after the header is rebuilt.
        /// </summary>
        protected int m_dataSPacketIndex;
        /// <summary>
        /// Count of valid bytes in m_dataStream; it is reset to zero after each packet is parsed.
        /// </summary>
        protected int m_dataStreamEnd;
        /// <summary>
        /// Little-endian accumulator for multi-byte fields in ParseStreamData: the n-th byte,
        /// counting from zero, is shifted left by 8×n before it is added.
        /// </summary>
        protected uint m_dataStreamValue;
        protected SPacket m_sPacketDataChannel;
        /// <summary>
        /// Holds only the current packet's payload, so ParseStreamData always reads it from index
        /// 0.
        /// </summary>
        private byte[] m_dataStream;
        private int m_dataStreamPointer;
        /// <summary>
        /// Number of bytes consumed so far of the current id, size, header field or section body;
        /// in literal runs it counts the bytes already copied.
        /// </summary>
        private int m_dataStreamByteCount;
        /// <summary>
        /// Length of the current run: copies of one byte in a repeat run, or bytes to copy in a
        /// literal run.
        /// </summary>
        private uint m_byteRepeatCount;
        private JobInformationSection m_jobInformationSection;
        private PreTransferSection m_preTransferSection;
        private MagEncodeHeaderSection m_magEncodeHeaderSection;
        /// <summary>
        /// Indexed by track number minus one, so it holds tracks 1 to 3.
        /// </summary>
        private MagEncodeTrackSection[] m_magTrackSections;
        /// <summary>
        /// Body of the current non-line-data section, sized exactly to the section size read from
        /// the stream.
        /// </summary>
        private byte[] m_jobSectionBuffer;
        private int m_jobSectionBufferPtr;
        /// <summary>
        /// Id of the section being read. It is kept after the body is buffered so ParseJobSection
        /// can dispatch on it.
        /// </summary>
        private JobSectionTypes m_jobSectionId;
        private uint m_sectionSize;
        /// <summary>
        /// Most recent panel header. Its colour picks the raster that line data goes to, and its
        /// line count and top-of-form offset decide where the panel ends.
        /// </summary>
        internal PanelHeaderSection m_panelHeader;
        /// <summary>
        /// Line being decoded. A fresh zeroed instance is made for each line data section.
        /// </summary>
        private PanelLineData m_panelLineData;
        /// <summary>
        /// Section parsing state. Its default value is DATA_STREAM_SECTION_ID, so a new parser
        /// starts by expecting a section id.
        /// </summary>
        private DATA_STREAM_STATES m_dataStreamState;
        /// <summary>
        /// Panel line count plus top-of-form lines, recomputed at every panel header.
        /// </summary>
        private int m_linesThisPanel;

        /// <summary>
        /// Allocates the fixed payload buffer and the three magnetic track slots; the job and panel
        /// section readers stay null until the stream supplies them.
        /// </summary>
        public UtopiaJobDataParser()
        {
            m_dataStream = new byte[m_dataStreamSize];
            m_magTrackSections = new MagEncodeTrackSection[3];
        }

        /// <summary>
        /// Appends a packet payload at m_dataStreamEnd. Only payloadSize bytes are copied, which is
        /// the masked packet length. The caller empties the buffer after each packet, so the copy
        /// always starts at index 0.
        /// </summary>
        protected void AddStreamData(byte[] thePayload, ushort payloadSize)
        {
            Array.Copy(thePayload, 0, m_dataStream, this.m_dataStreamEnd, payloadSize);
            this.m_dataStreamEnd += payloadSize;
        }

        /// <summary>
        /// Writes a run of all-zero lines to the current panel's raster by passing one zeroed line
        /// with a repeat count through VerticalDecompression. The raster pointer and line number
        /// therefore advance exactly as they would for real data. Example: 20 lines with a 90-byte
        /// raster width advance m_rasterPointer by 1800 and m_lineNumber by 20.
        /// </summary>
        private void AddBlankLines(PanelHeaderSection panelHeader, ushort lines)
        {
            PanelLineData blankLines = new PanelLineData(this.m_jobInformationSection.BytesPerLine);

            blankLines.LineRepeatCount = lines;

            VerticalDecompression(blankLines, panelHeader);
        }

        /// <summary>
        /// Moves past the panel's top-of-form region by writing that many blank lines before its
        /// line data arrives; a zero offset writes nothing.
        /// </summary>
        private void AddTOFLines(PanelHeaderSection panelHeader)
        {
            this.AddBlankLines(panelHeader, (ushort)this.ConvertTOFOffsetToLines(panelHeader));
        }

        /// <summary>
        /// Converts the header's top-of-form offset to a line count; here the offset is used
        /// unchanged. It is virtual, and AddTOFLines, the panel header handling and the
        /// end-of-panel test in VerticalDecompression all call it, so an override changes every one
        /// of them consistently.
        /// </summary>
        internal virtual int ConvertTOFOffsetToLines(PanelHeaderSection panelHeader)
        {
            return panelHeader.PanelTofOffset;
        }

        /// <summary>
        /// Acts on one fully buffered section according to m_jobSectionId. Returns true only when a
        /// panel header has started a new page, which tells ParseIncomingDataBuffer to attach the
        /// raw input buffer to that page.
        /// </summary>
        private bool ParseJobSection()
        {
            bool cardReady = false;
            MagEncodeTrackSection magTrackData;

            switch (m_jobSectionId)
            {
                // A none section drops the current document reference and opens another document
                // named by the ribbon type of the last job information section. One must already
                // have been parsed, and its ribbon code must index GENERIC_DEVMODE_RIBBON_STRINGS.
                case JobSectionTypes.uiHC_NONE_SECT:
                    {
                        m_activeRxingDocument = null;
                        StartNewDocument(GENERIC_DEVMODE_RIBBON_STRINGS[(int)m_jobInformationSection.RibbonType]);
                    }
                    break;
                case JobSectionTypes.uiHC_JOB_INFO_SECT:
                    {
                        // A job information section replaces the line width and compression
                        // settings, and starts a new card, creating a document first if none is
                        // open.
                        m_jobInformationSection = new JobInformationSection(m_jobSectionBuffer);
                        m_fLineNumber = 0;
                        if (m_activeRxingDocument == null)
                        {
                            StartNewDocument(GENERIC_DEVMODE_RIBBON_STRINGS[(int)m_jobInformationSection.RibbonType]);
                        }
					    StartNewCard();
                        // Clearing the page makes the next panel header open a fresh page on the
                        // new card.
                        m_activeRxingPage = null;
                    }
                    break;
                case JobSectionTypes.PreTransfer:
                    {
                        m_preTransferSection = new PreTransferSection(m_jobSectionBuffer);
                    }
                    break;
               case JobSectionTypes.MagHeader:
                    {
                        m_magEncodeHeaderSection = new MagEncodeHeaderSection(m_jobSectionBuffer);
                    }
                    break;
                case JobSectionTypes.MagTrackData:
                    {
                        // A track number outside 1 to 3 falls outside both three-slot arrays. The
                        // track data is kept in m_magTrackSections and also copied into the
                        // inherited m_magData slot.
                        magTrackData = new MagEncodeTrackSection(m_jobSectionBuffer);

                        m_magTrackSections[magTrackData.TrackNumber - 1] = magTrackData;

                        m_magData[magTrackData.TrackNumber - 1] = new byte[magTrackData.TrackData.Length];

                        Array.Copy(magTrackData.TrackData, m_magData[magTrackData.TrackNumber - 1], magTrackData.TrackData.Length);
                    }
                    break;
                case JobSectionTypes.PanelHeader:
                    {
                        m_panelHeader = new PanelHeaderSection(m_jobSectionBuffer);
						// Line, byte and raster counters restart at every panel header, so each
						// panel is written from the top of its raster.
						m_lineNumber = 0;
						m_bytesThisLine = 0;
                        m_rasterPointer = 0;
                        // The first panel of a card opens a page, records its side on the card,
                        // and sets BackSideFirst when that side is the back.
                        if (m_activeRxingPage == null)
                        {
                            StartNewPage();
                            m_activeRxingPage.BytesPerLine = m_jobInformationSection.BytesPerLine;
							m_activeRxingPage.SideNumber = (CardSideType) m_panelHeader.PanelSide;
							if ( m_activeRxingPage.SideNumber == CardSideType.FrontSide )
								m_activeRxingCard.FrontSide = m_activeRxingPage;
							else 
								m_activeRxingCard.BackSide = m_activeRxingPage;
							m_activeRxingCard.BackSideFirst = m_activeRxingPage.SideNumber == CardSideType.BackSide;
							cardReady = true;
                        }
                        else if ((int)m_activeRxingPage.SideNumber != m_panelHeader.PanelSide  &&  m_panelHeader.PanelColor != (ushort) PanelHeaderSection.Color.eOVERLAY)
                        {
                            // A panel for the other side opens a second page. An overlay panel
                            // stays on the current page whatever side it names.
                            EndCurrentPage();
                            StartNewPage();
                            m_activeRxingPage.BytesPerLine = m_jobInformationSection.BytesPerLine;
							m_activeRxingPage.SideNumber = (CardSideType) m_panelHeader.PanelSide;
							if ( m_activeRxingPage.SideNumber == CardSideType.FrontSide )
								m_activeRxingCard.FrontSide = m_activeRxingPage;
							else 
								m_activeRxingCard.BackSide = m_activeRxingPage;
							cardReady = true;
                        }
						
						// Every page's line count is the inherited m_linesPerPage, not the panel's
						// own line count.
						m_activeRxingPage.PanelLineCount = m_linesPerPage;
						m_rasterPointer = 0;
                        // Example: PanelTofOffset 20 and PanelLineCount 600 give 620 lines. This
                        // is the same bound VerticalDecompression uses to detect the end of the
                        // panel.
                        m_linesThisPanel = m_panelHeader.PanelLineCount + ConvertTOFOffsetToLines(m_panelHeader);

                        // A colour's raster is allocated on that colour's first panel on the page,
                        // sized m_linesPerPage lines of BytesPerLine minus both print head
                        // margins, and then the top-of-form blank lines are written into it. A
                        // later panel of the same colour on the same page reuses the raster
                        // without those blank lines. Example: 1000 lines, 100 bytes per line and
                        // margins 4 and 6 give 90,000 bytes.
                        switch (m_panelHeader.PanelColor)
                        {
                            case (ushort)PanelHeaderSection.Color.eYELLOW:
                                {
                                    if (m_activeRxingPage.YellowRaster == null)
                                    {
                                        m_activeRxingPage.YellowRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
                            case (ushort)PanelHeaderSection.Color.eMAGENTA:
                                {
                                    if (m_activeRxingPage.MagentaRaster == null)
                                    {
                                        m_activeRxingPage.MagentaRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
                            case (ushort)PanelHeaderSection.Color.eCYAN:
                                {
                                    if (m_activeRxingPage.CyanRaster == null)
                                    {
                                        m_activeRxingPage.CyanRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
                            // Resin black and dye black share one raster.
                            case (ushort)PanelHeaderSection.Color.eBLACK_RESIN:
                            case (ushort)PanelHeaderSection.Color.eBLACK_DYE:
                                {
                                    if (m_activeRxingPage.BlackRaster == null)
                                    {
                                        m_activeRxingPage.BlackRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
                            case (ushort)PanelHeaderSection.Color.eINHIBIT:
                                {
                                    if (m_activeRxingPage.InhibitRaster == null)
                                    {
                                        m_activeRxingPage.InhibitRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
							case (ushort)PanelHeaderSection.Color.eFLORESCENT:
								{
									if (m_activeRxingPage.FlorescentRaster == null)
									{
										m_activeRxingPage.FlorescentRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
										this.AddTOFLines(m_panelHeader);
									}
								}
								break;
                            case (ushort)PanelHeaderSection.Color.eRESIN_SCRAMBLE:
                                {
                                    if (m_activeRxingPage.ResinScrambleRaster == null)
                                    {
                                        m_activeRxingPage.ResinScrambleRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
                            case (ushort)PanelHeaderSection.Color.eREWRITABLE_WRITE:
                                {
                                    if (m_activeRxingPage.RewritableRaster == null)
                                    {
                                        m_activeRxingPage.RewritableRaster = new byte[m_linesPerPage * (m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight)];
                                        this.AddTOFLines(m_panelHeader);
                                    }
                                }
                                break;
						}
						
                    }
                    break;
                case JobSectionTypes.EndOfJob:
                    {
                        // Page, card and document are closed in that order, and the page is
                        // cleared so a following job starts a new one.
                        EndCurrentPage();
							
						EndCurrentCard();
						
						EndCurrentDocument();
						
						m_activeRxingPage = null;
                    }
                    break;
                // Other section types, such as lamination, transfer, encoder and comment sections,
                // are buffered in full and then ignored.
                default:
                    {
                    }
                    break;
            }

            return cardReady;
        }

        /// <summary>
        /// Runs the section state machine over the bytes now in m_dataStream. A section is a 4-byte
        /// little-endian id followed either by a 4-byte size and that many body bytes or, for panel
        /// line data, by an encoded line. State and counters are fields, so a section cut off at
        /// the end of one payload resumes with the next. Returns true if any section completed in
        /// this call started a new page.
        /// </summary>
        protected bool ParseStreamData()
        {
            byte dataByte;
			bool cardReady = false;
			
            // Always starts at the beginning, because m_dataStream holds only the current payload.
            m_dataStreamPointer = 0;
            for (; m_dataStreamPointer != m_dataStreamEnd; m_dataStreamPointer++)
            {
                switch (m_dataStreamState)
                {
                    case DATA_STREAM_STATES.DATA_STREAM_SECTION_ID:
                        {
                            dataByte = m_dataStream[m_dataStreamPointer];
                            // Example: id bytes 0F 00 00 00 accumulate to 15, a panel header.
                            m_dataStreamValue += (uint)dataByte << (8 * m_dataStreamByteCount);
                            m_dataStreamByteCount += 1;

                            if (m_dataStreamByteCount >= 4)
                            {
                                m_jobSectionId = (JobSectionTypes)m_dataStreamValue;

                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                                // Known ids move on to the size field. Panel line data gets its
                                // own states because its body is decoded rather than buffered.
                                switch (m_jobSectionId)
                                {
                                    case JobSectionTypes.PanelLineData:
                                        {
                                            m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_1;
                                        }
                                        break;
                                    case JobSectionTypes.uiHC_NONE_SECT:
                                    case JobSectionTypes.uiHC_JOB_INFO_SECT:
                                    case JobSectionTypes.PreTransfer:
                                    case JobSectionTypes.PreLam:
                                    case JobSectionTypes.SmartEncoder:
                                    case JobSectionTypes.MagHeader:
                                    case JobSectionTypes.MagTrackData:
                                    case JobSectionTypes.PanelHeader:
                                    case JobSectionTypes.TransferSettings:
                                    case JobSectionTypes.ImageTransfer:
                                    case JobSectionTypes.LaminationSettings:
                                    case JobSectionTypes.LegacyLam:
                                    case JobSectionTypes.ExtendedLam:
                                    case JobSectionTypes.Comment:
                                    case JobSectionTypes.EndOfJob:
                                        {
                                            m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_SIZE;
                                        }
                                        break;
                                    default:
                                        {
                                            // An unknown id slides the 4-byte window on by one
                                            // byte. The last three bytes become the low three
                                            // bytes of a new value, and the next byte fills the
                                            // top. Example: bytes 01 0F 00 00 form 3841, which is
                                            // unknown; the window becomes 0F 00 00, and one more
                                            // 00 byte yields 15.
                                            m_dataStreamValue = (((uint)m_dataStream[m_dataStreamPointer]) << 16) +
                                                                (((uint)m_dataStream[m_dataStreamPointer - 1]) << 8) +
                                                                ((uint)m_dataStream[m_dataStreamPointer - 2]);
                                            m_dataStreamByteCount = 3;
                                            m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_SECTION_SIZE:
                        {
                            dataByte = m_dataStream[m_dataStreamPointer];
                            m_dataStreamValue += (uint)dataByte << (8 * m_dataStreamByteCount);
                            m_dataStreamByteCount += 1;

                            if (m_dataStreamByteCount >= 4)
                            {
                                m_sectionSize = m_dataStreamValue;

                                // A zero-size section has no body and is never passed to
                                // ParseJobSection.
                                if (m_sectionSize == 0)
                                {
                                    m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;
                                }
                                else
                                {
                                    m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_REST_OF_SECTION;
                                    // A new buffer is made per section, sized exactly.
                                    // MagEncodeTrackSection relies on this to know where the track
                                    // data ends.
                                    m_jobSectionBuffer = new byte[m_sectionSize];
                                    m_jobSectionBufferPtr = 0;
                                }
                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_REST_OF_SECTION:
                        {
                            dataByte = m_dataStream[m_dataStreamPointer];
                            m_jobSectionBuffer[m_jobSectionBufferPtr++] = dataByte;
                            m_dataStreamByteCount += 1;

                            if ((uint)m_dataStreamByteCount >= m_sectionSize)
                            {
                                // Counters are reset before dispatch so the next byte is read as a
                                // fresh section id, even if ParseJobSection changes other state.
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;

                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;

								if ( ParseJobSection() )
									cardReady = true;
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_1:
                        {
                            // The four bytes after the line data id are counted but never read.
                            m_dataStreamByteCount += 1;

                            if (m_dataStreamByteCount >= 4)
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_2;

                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                                // A fresh zeroed line is made for each line data section. It takes
                                // its width from the last job information section.
                                m_panelLineData = new PanelLineData(m_jobInformationSection.BytesPerLine);
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_2:
                        {
                            dataByte = m_dataStream[m_dataStreamPointer];
                            m_dataStreamValue += (uint)dataByte << (8 * m_dataStreamByteCount);
                            m_dataStreamByteCount += 1;

                            if (m_dataStreamByteCount >= 2)
                            {
                                // Two little-endian bytes give how many times the decoded line is
                                // repeated down the raster.
                                m_panelLineData.LineRepeatCount = (ushort)m_dataStreamValue;

                                // When PanelDataFormat is nonzero, two more header bytes follow
                                // and are skipped in PANEL_DATA_3; a job whose section is too
                                // short to carry the format leaves it zero.
                                if (m_jobInformationSection.PanelDataFormat != 0)
                                {
                                    m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_3;
                                }
                                else
                                {
                                    m_bytesThisLine = 0;

                                    if (m_jobInformationSection.CompressionFlag != 0) // Line Repeat + Repeat
                                    {
                                        m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_4;
                                    }
                                    else
                                    {
                                        m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_UNCOMPRESSED;
                                    }
                                }
                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_3:
                        {
                            // Skips the two extra bytes, then picks the decoder exactly as
                            // PANEL_DATA_2 does.
                            m_dataStreamByteCount += 1;

                            if (m_dataStreamByteCount >= 2)
                            {
                                m_bytesThisLine = 0;

                                if (m_jobInformationSection.CompressionFlag != 0) // Line Repeat + Repeat
                                {
                                    m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_4;
                                }
                                else
                                {
                                    m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_UNCOMPRESSED;
                                }
                                m_dataStreamByteCount = 0;
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_4:
                        {
                            // Control byte of a run-length pair. Values 0 to 127 mean the next
                            // byte repeated value+1 times; values 128 to 255 mean value−127
                            // literal bytes follow. Example: 0x05 gives six copies; 0x82 (130)
                            // gives three literal bytes.
                            m_dataStreamValue = m_dataStream[m_dataStreamPointer];

                            m_byteRepeatCount = m_dataStreamValue;
                            m_dataStreamByteCount = 0;

                            if (m_dataStreamValue < 128)
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_5;
                                m_byteRepeatCount += 1;
                            }
                            else
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_6;
                                m_byteRepeatCount -= 127;
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_5:
                        {
							int i;
							
                            m_dataStreamValue = m_dataStream[m_dataStreamPointer];

                            // The run is counted in full, but its bytes are stored only if the
                            // line stays within BytesPerLine. A run that overshoots is dropped
                            // rather than cut short, the unwritten tail of the line stays zero,
                            // and the overshoot still ends the line.
                            m_bytesThisLine += (int)m_byteRepeatCount;
                            if ( m_bytesThisLine <= m_jobInformationSection.BytesPerLine )
                                    for (i = 0; i < m_byteRepeatCount; i++)
                                            m_panelLineData.AddByte((byte)m_dataStreamValue);

                            if ( m_bytesThisLine >= m_jobInformationSection.BytesPerLine )
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;

                                // A finished line is written out with its repeat count. If that
                                // completes the panel and lines remain before m_linesPerPage, the
                                // rest of the raster is filled with blank lines.
                                if ( VerticalDecompression(m_panelLineData, m_panelHeader)  &&  m_linesPerPage > m_lineNumber )
                                    AddBlankLines(m_panelHeader, (ushort)(m_linesPerPage - m_lineNumber));
                                else if ( m_linesPerPage <= m_lineNumber )
                                {
                                    m_bytesThisLine += 1;
                                }
                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                                // The next byte is read as a new section id; a later line data
                                // section continues the same panel.
                                m_bytesThisLine = 0;
                            }
                            else
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_4;
                            }
							m_dataStreamByteCount = 0;
                            m_dataStreamValue = 0;
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_6:
                        {
                            m_dataStreamValue = m_dataStream[m_dataStreamPointer];
                            m_dataStreamByteCount += 1;
                            m_bytesThisLine += 1;

                            // Literal bytes are stored one at a time, each counting toward both
                            // the run and the line.
                            m_panelLineData.AddByte((byte)m_dataStreamValue);

                            if (m_dataStreamByteCount >= m_byteRepeatCount)
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_PANEL_DATA_4;
                                m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                            }
                            // The line end is checked after the run end and overrides its state
                            // change, so a line that ends partway through a literal run goes
                            // straight back to reading a section id.
                            if (m_bytesThisLine >= m_jobInformationSection.BytesPerLine)
                            {
                                m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;
								if ( VerticalDecompression(m_panelLineData, m_panelHeader)  &&  m_linesPerPage > m_lineNumber )
										AddBlankLines(m_panelHeader, (ushort)(m_linesPerPage - m_lineNumber));
								else if ( m_linesPerPage <= m_lineNumber )
								{
									m_bytesThisLine += 1;
								}
								m_dataStreamByteCount = 0;
                                m_dataStreamValue = 0;
                                m_bytesThisLine = 0;
                            }
                        }
                        break;
                    case DATA_STREAM_STATES.DATA_STREAM_PANEL_UNCOMPRESSED:
                        // Raw lines store each byte as-is until BytesPerLine bytes have arrived,
                        // then finish the line the same way the run-length states do.
                        dataByte = m_dataStream[m_dataStreamPointer];
                        m_dataStreamValue = dataByte;
                        m_dataStreamByteCount += 1;

                        m_bytesThisLine += 1;

                        m_panelLineData.AddByte((byte)m_dataStreamValue);
                        if (m_bytesThisLine >= m_jobInformationSection.BytesPerLine)
                        {
                            m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;

							if ( VerticalDecompression(m_panelLineData, m_panelHeader)  &&  m_linesPerPage > m_lineNumber )
									AddBlankLines(m_panelHeader, (ushort)(m_linesPerPage - m_lineNumber));
							else if ( m_linesPerPage <= m_lineNumber )
							{
								m_bytesThisLine += 1;
							}
							m_dataStreamByteCount = 0;
                            m_dataStreamValue = 0;
                            m_bytesThisLine = 0;
                        }
                        break;
                }
            }
            return cardReady;
        }

        /// <summary>
        /// Writes one decoded line LineRepeatCount times into the raster chosen by the panel
        /// colour, starting at m_rasterPointer. Each copy takes Data from m_printHeadStartLeft
        /// onward and leaves off m_printHeadStartRight bytes at the end. Example: 100-byte lines
        /// with margins 4 and 6 copy Data[4..93], 90 bytes per raster line. Returns true once
        /// m_lineNumber reaches the panel's line count plus its top-of-form lines.
        /// </summary>
        private bool VerticalDecompression(PanelLineData panelLineData, PanelHeaderSection panelHeader)
        {
            bool endOfData = false;
			
            for (int repeatCount = 0; repeatCount < panelLineData.LineRepeatCount; repeatCount++)
            {
                switch (panelHeader.PanelColor)
                {
                    case (ushort)PanelHeaderSection.Color.eYELLOW:
                        {
							// A copy happens only when a page and this colour's raster exist and
							// the pointer is still inside the raster; otherwise the line is not
							// copied but is still counted below.
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.YellowRaster != null )
									if ( m_activeRxingPage.YellowRaster.Length > this.m_rasterPointer )
										Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.YellowRaster, m_rasterPointer, 
												   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eMAGENTA:
                        {
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.MagentaRaster != null )
									if ( m_activeRxingPage.MagentaRaster.Length > this.m_rasterPointer )
										Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.MagentaRaster, m_rasterPointer, 
												   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eCYAN:
                        {
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.CyanRaster != null )
									if ( m_activeRxingPage.CyanRaster.Length > this.m_rasterPointer )
										Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.CyanRaster, m_rasterPointer, 
												   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eBLACK_RESIN:
                    case (ushort)PanelHeaderSection.Color.eBLACK_DYE:
                        {
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.BlackRaster != null )
									if ( m_activeRxingPage.BlackRaster.Length > this.m_rasterPointer )
										Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.BlackRaster, m_rasterPointer, 
												   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eINHIBIT:
                        {
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.InhibitRaster != null )
									if ( m_activeRxingPage.InhibitRaster.Length > this.m_rasterPointer )
										Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.InhibitRaster, m_rasterPointer, 
												   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eFLORESCENT:
                        {
                            // Fluorescent lines are counted in m_fLineNumber for every repeat,
                            // whether or not a copy follows.
                            m_fLineNumber++;
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.FlorescentRaster != null )
									if ( m_activeRxingPage.FlorescentRaster.Length > this.m_rasterPointer )
											Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.FlorescentRaster, m_rasterPointer, 
													   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eREWRITABLE_WRITE:
                        {
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.RewritableRaster != null )
									if ( m_activeRxingPage.RewritableRaster.Length > this.m_rasterPointer )
											Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.RewritableRaster, m_rasterPointer, 
													   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                    case (ushort)PanelHeaderSection.Color.eRESIN_SCRAMBLE:
                        {
							if ( m_activeRxingPage != null )
								if ( m_activeRxingPage.ResinScrambleRaster != null )
									if ( m_activeRxingPage.ResinScrambleRaster.Length > this.m_rasterPointer )
										Array.Copy(panelLineData.Data, m_printHeadStartLeft, m_activeRxingPage.ResinScrambleRaster, m_rasterPointer, 
												   panelLineData.Data.Length - m_printHeadStartLeft - m_printHeadStartRight);
                        }
                        break;
                }

                // Pointer and line number advance on every repeat, copied or not, so colours
                // without a raster, such as overlay, still keep the counters in step.
                m_rasterPointer += m_activeRxingPage.BytesPerLine - m_printHeadStartLeft - m_printHeadStartRight;
                m_lineNumber += 1;
                // Reaching the end sets the section parser back to expecting an id. The loop still
                // completes any remaining repeats, which keep advancing the counters.
                if (m_lineNumber >= panelHeader.PanelLineCount + this.ConvertTOFOffsetToLines(panelHeader))
                {
                    endOfData = true;
                    m_dataStreamState = DATA_STREAM_STATES.DATA_STREAM_SECTION_ID;
                }
            }
            return endOfData;
        }

        /// <summary>
        /// Empties the payload buffer; ParseIncomingDataBuffer calls it after each packet has been
        /// parsed.
        /// </summary>
        protected void RemoveStreamData()
        {
            this.m_dataStreamEnd = 0;
        }

        /// <summary>
        /// Entry point for raw input. Each byte advances the packet framer. A packet is two marker
        /// bytes, a channel byte of 0 or 1 and a zero byte, a 2-byte little-endian size, the
        /// payload and two trailing bytes. Framing state persists between calls, so a packet may
        /// span several input buffers.
        /// </summary>
        public void ParseIncomingDataBuffer(byte[] inputBuffer)
        {
            byte dataByte;
            int index = 0;

            // The raw buffer is recorded on the current page, if one is open, before any parsing.
            SaveInputBuffer(inputBuffer);

            for (index = 0; index < inputBuffer.Length; index++)
            {
                dataByte = inputBuffer[index];
                switch (m_dataSPacketState)
                {
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_START_1:
                        {
                            // Any byte other than the first marker is skipped, which is how the
                            // framer resynchronises after a rejected header.
                            if (dataByte == 'F')
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_2;
                                m_dataSPacketId = dataByte;
                            }
                        }
                        break;
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_START_2:
                        {
                            // Both branches accept one of the three second-marker bytes in the
                            // same way; any other byte drops the partial header.
                            if (dataByte == 's' || dataByte == 'g')
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_1;
                                m_dataSPacketId += (ushort)(dataByte << 8);
                            }
                            else if (dataByte == 'a')
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_1;
                                m_dataSPacketId += (ushort)(dataByte << 8);
                            }
                            else
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
                            }
                        }
                        break;
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_1:
                        {
                            // The channel is limited to 0 or 1; anything else restarts the marker
                            // search.
                            if (dataByte == 0 || dataByte == 1)
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_2;
                                m_dataSPacketChannel = dataByte;
                            }
                            else
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
                            }
                        }
                        break;
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_CHANNEL_2:
                        {
                            // The byte after the channel must be zero.
                            if (dataByte == 0)
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_1;
                            }
                            else
                            {
                                m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
                            }
                        }
                        break;
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_1:
                        m_dataSPacketSize = dataByte;
                        m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_2;
                        break;
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_PAYLOAD_2:
                        m_dataSPacketSize += (ushort)(dataByte << 8);
                        m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_REST;
                        // Once the size is known, the full packet buffer is allocated and the
                        // header is rebuilt into its first six bytes. The stored size word keeps
                        // its upper four bits, but the length uses only the low 12. Example: size
                        // word 0x1010 gives a 16-byte payload and a 24-byte buffer.
                        m_dataToBeSpacketed = new byte[(m_dataSPacketSize & 0X0FFF) + 8];
                        m_dataToBeSpacketed[0] = (byte)m_dataSPacketId;
                        m_dataToBeSpacketed[1] = (byte)(m_dataSPacketId >> 8);
                        m_dataToBeSpacketed[2] = (byte)m_dataSPacketChannel;
                        m_dataToBeSpacketed[3] = 0;
                        m_dataToBeSpacketed[4] = (byte)m_dataSPacketSize;
                        m_dataToBeSpacketed[5] = (byte)(m_dataSPacketSize >> 8);
                        m_dataSPacketIndex = 6;
                        m_dataSPacketSize = (ushort)(m_dataSPacketSize & 0X0FFF);
                        break;
                    case SPACKET_PARSE_STATES.SPACKET_PARSE_REST:
                        {
                    m_dataToBeSpacketed[m_dataSPacketIndex] = dataByte;
                    m_dataSPacketIndex += 1;

                    // The packet is complete when the payload and the two trailing bytes are in,
                    // at size + 8 bytes.
                    if ((ushort)m_dataSPacketIndex == m_dataSPacketSize + 8)
                    {
                        // The payload is taken from the SPacket, which applies the same 12-bit
                        // mask, and is appended to the stream buffer for section parsing.
                        m_sPacketDataChannel = new SPacket(m_dataToBeSpacketed);
                        AddStreamData(m_sPacketDataChannel.Payload, m_dataSPacketSize);

                        if (m_dataStreamEnd != 0)
                        {
							// If a section in this payload started a new page, the raw buffer is
							// recorded again so the new page also holds the buffer it came from.
							if ( ParseStreamData() )
                                SaveInputBuffer(inputBuffer);

                            RemoveStreamData();
                        }

                        m_dataSPacketIndex = 0;

                        m_dataSPacketState = SPACKET_PARSE_STATES.SPACKET_PARSE_START_1;
                    }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the raw buffer to the active page's list and deducts its length from the inherited
        /// m_bytesAvailable. With no page open it does nothing.
        /// </summary>
        protected void SaveInputBuffer(byte[] inputBuffer)
        {
            if (m_activeRxingPage != null)
            {
                m_activeRxingPage.RawBuffers.Add(inputBuffer);
                m_bytesAvailable -= inputBuffer.Length;
            }
        }

        /// <summary>
        /// Ribbon names indexed by the job's RibbonType code, 30 entries for codes 0 to 29. The
        /// chosen name is passed to StartNewDocument.
        /// </summary>
        private static string[] GENERIC_DEVMODE_RIBBON_STRINGS = new string[]
        {
            "NO_RIBBON", "MONO_KSTD", "MONO_KPREMIUM", "MONO_COLOR", "MONO_METAL", "KO", "YMCKK", "YMCKO",
            "YMCKOK", "BO", "YMC", "YMCKH", "YMCBO", "YMCKO_HALF", "YMCI", "YMCKI", "YMCKIKI", "", "YMCK",
            "YMCFKO", "YMCFKOK", "YMCFK", "YMCFKK", "YMCK_HALF", "YMCKK_HALF", "YMCIKH", "DURABLE_YMCKI",
            "YMCKOK_HALF", "YMCKOKO_HALF", "KI"
        };

        /// <summary>
        /// Packet ids that SPacket accepts. The id is read with its first byte low and its second
        /// byte high, the same order in which ParseIncomingDataBuffer assembles m_dataSPacketId.
        /// </summary>
        protected enum PacketIdentifierType : ushort
        {
            uiHC_GARDERIO_START_PACKET_ID = 29510,
            uiHC_GARDERIO_PACKET_ID = 26438,
            uiHC_GARDERIO_ENCRYPTED_CONTROL_PACKET_ID = 24902
        }

        /// <summary>
        /// Channel numbers; the framer accepts only the first two values in its channel byte.
        /// </summary>
        protected enum CommunicationChannelType : ushort
        {
            uiHC_CH_CTRL = 0,
            uiHC_CH_DATA,
            uiHC_CH_SERIAL
        }

        /// <summary>
        /// Parses or builds one packet: a 2-byte id, 2-byte channel, 2-byte size word, the payload
        /// and a 2-byte trailing value, all little-endian.
        /// </summary>
        protected class SPacket
        {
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
            /// Leaves the packet invalid and unread when the buffer has no more than six bytes from
            /// startingIndex. For a known id it reads the channel and size word, copies the payload
            /// using the low 12 bits of the size as its length, and marks the packet valid. An
            /// unknown id is marked invalid without reading those fields. For a valid packet the
            /// trailing value comes from the two bytes straight after the payload.
            /// </summary>
            private void ConstructorCommon(byte[] theBuffer, int startingIndex)
            {
                m_valid = false;
                int j = 0;

                if (theBuffer.Length > startingIndex + 6)
                {
                    this.m_uiPacketId = (ushort)((theBuffer[startingIndex + 1] << 8) + theBuffer[startingIndex]);
                    if (m_uiPacketId == (ushort)PacketIdentifierType.uiHC_GARDERIO_START_PACKET_ID ||
                        m_uiPacketId == (ushort)PacketIdentifierType.uiHC_GARDERIO_ENCRYPTED_CONTROL_PACKET_ID ||
                        m_uiPacketId == (ushort)PacketIdentifierType.uiHC_GARDERIO_PACKET_ID)
                    {
                        this.m_uiChannel = (ushort)((theBuffer[startingIndex + 3] << 8) + theBuffer[startingIndex + 2]);
                        this.m_uiPayloadSize = (ushort)((theBuffer[startingIndex + 5] << 8) + theBuffer[startingIndex + 4]);
                        this.m_payload = new byte[(m_uiPayloadSize & 0X0FFF)];
                        j = startingIndex + 6;

                        for (int i = 0; i < (m_uiPayloadSize & 0X0FFF); i++)
                        {
                            this.m_payload[i] = theBuffer[j];
                            j += 1;
                        }
                        m_valid = true;
                    }
                    else
                    {
                        m_valid = false;
                    }
                    this.m_uiPacketEnd = (ushort)((theBuffer[j + 1] << 8) + theBuffer[j]);
                }
            }

            public bool Valid
            {
                get
                {
                    return this.m_valid;
                }
            }

            public ushort UiPacketId
            {
                get
                {
                    return this.m_uiPacketId;
                }
                set
                {
                    this.m_uiPacketId = value;
                }
            }

            public ushort UiChannel
            {
                get
                {
                    return this.m_uiChannel;
                }
                set
                {
                    this.m_uiChannel = value;
                }
            }

            public ushort PayloadSize
            {
                get
                {
                    return this.m_uiPayloadSize;
                }
                set
                {
                    this.m_uiPayloadSize = value;
                }
            }

            public byte[] Payload
            {
                get
                {
                    return this.m_payload;
                }
                set
                {
                    this.m_payload = value;
                }
            }

            public ushort UiPacketEnd
            {
                get
                {
                    return this.m_uiPacketEnd;
                }
                set
                {
                    this.m_uiPacketEnd = value;
                }
            }

            public enum ChannelType : ushort
            {
                ControlChannel = 0,
                DataChannel
            }

            /// <summary>
            /// Serialises back to the wire layout with an 8-byte overhead. The size field is
            /// rebuilt from the payload length, so any upper bits of a parsed size word are not
            /// written back.
            /// </summary>
            public byte[] ToByteArray()
            {
                byte[] Buffer = new byte[8 + m_payload.Length];

                Buffer[0] = (byte)m_uiPacketId;
                Buffer[1] = (byte)(m_uiPacketId >> 8);
                Buffer[2] = (byte)m_uiChannel;
                Buffer[3] = (byte)(m_uiChannel >> 8);
                Buffer[4] = (byte)m_payload.Length;
                Buffer[5] = (byte)(m_payload.Length >> 8);

                this.m_payload.CopyTo(Buffer, 6);

                Buffer[6 + m_payload.Length] = (byte)m_uiPacketEnd;
                Buffer[7 + m_payload.Length] = (byte)(m_uiPacketEnd >> 8);

                return Buffer;
            }

        }

        /// <summary>
        /// Message type codes with explicit 0 to 4 and an all-ones error value.
        /// </summary>
        public enum UtopiaMessageTypes : uint
        {
            PrintJobMessage = 0,
            UtilityCommandRequest,
            UtilityCommandResponse,
            AsyncHostMessage,
            NoPayload,
            Error = 0xFFFFFFFF
        }

        /// <summary>
        /// Utility command class codes; the numbering restarts at 11 after Apdu, and
        /// SystemSelfTests is fixed at 50.
        /// </summary>
        public enum UtilityCommandClasses : uint
        {
            Testing = 0, 
            DCMotors,
            StepperMotors,
            Sensors,
            EEPROM,
            LCD,
            Combinations,
            RFID,
            SetupMenus,
            Apdu,
            CardHandlerSubController = 11,
            FlipperTableSubController,
            PanelPrinterSubController,
            ImageTransferSubController,
            MagEncoderSubController,
            OutputStackerSubController,
            RibbonHandlerSubController,
            ECard,
            Laminator,
            Armstrong,
            SystemSelfTests = 50
        };

        /// <summary>
        /// Section ids as read from the 4-byte id field. ParseStreamData lists the ids it accepts;
        /// NoData is not among them, so it is treated as unknown and triggers resynchronisation.
        /// </summary>
        public enum JobSectionTypes : uint
        {
            uiHC_NONE_SECT,
            uiHC_JOB_INFO_SECT,
            PreTransfer = 3,
            PreLam,
            SmartEncoder,
            MagHeader = 9,
            MagTrackData,
            PanelHeader = 15,
            PanelLineData,
            TransferSettings,
            ImageTransfer,
            LaminationSettings,
            LegacyLam,
            ExtendedLam,
            Comment = 34,
            EndOfJob = 99,
            NoData = 0xFFFF
        }


        /// <summary>
        /// Packet framer states, in the order the header bytes arrive.
        /// </summary>
        public enum SPACKET_PARSE_STATES : int
        {
            None = 0,
            SPACKET_PARSE_START_1,
            SPACKET_PARSE_START_2,
            SPACKET_PARSE_CHANNEL_1,
            SPACKET_PARSE_CHANNEL_2,
            SPACKET_PARSE_PAYLOAD_1,
            SPACKET_PARSE_PAYLOAD_2,
            SPACKET_PARSE_REST
        }

        /// <summary>
        /// Section parser states. PANEL_DATA_1 to 3 read the line data header, 4 to 6 do run-length
        /// decoding, and PANEL_UNCOMPRESSED copies raw bytes.
        /// </summary>
        public enum DATA_STREAM_STATES : int
        {
            DATA_STREAM_SECTION_ID = 0,
            DATA_STREAM_SECTION_SIZE,
            DATA_STREAM_REST_OF_SECTION,
            DATA_STREAM_PANEL_DATA_1,
            DATA_STREAM_PANEL_DATA_2,
            DATA_STREAM_PANEL_DATA_3,
            DATA_STREAM_PANEL_DATA_4,
            DATA_STREAM_PANEL_DATA_5,
            DATA_STREAM_PANEL_DATA_6,
            DATA_STREAM_PANEL_UNCOMPRESSED
        }

        /// <summary>
        /// Reads a job information section. It starts with a 2-byte length L and L bytes of fields
        /// at fixed offsets. A 2-byte utility data size follows at L+2, and the utility data itself
        /// starts at L+6, so the two bytes at L+4 are not read.
        /// </summary>
        private class JobInformationSection
        {
            private ushort m_jobInformationDataSize;
            private ushort m_ribbonType;
            private ushort m_bytesPerLine;
            private ushort m_compressionFlag;
            private ushort m_inputHopper;
            private ushort m_filmType;
            private ushort m_panelDataFormat;
            private ushort m_cardThickness;
            private ushort m_heatHistoryAlg;
            private ushort m_numCopies;
            private ushort m_printingDisabled;
            private ushort m_printSpeedMode;
            private ushort m_colorMode;
            private string m_jobName;
            private ushort m_jobUtilityDataSize;
            private byte[] m_jobInformationData;
            private byte[] m_jobUtilityData;

            public JobInformationSection(byte[] thePayload)
            {
                // Example: length bytes 2C 00 give L = 44, so fields up to offset 43 can be read.
                this.m_jobInformationDataSize = (ushort)((thePayload[1] << 8) + thePayload[0]);
                m_jobInformationData = new byte[m_jobInformationDataSize];
                Array.Copy(thePayload, 2, m_jobInformationData, 0, m_jobInformationDataSize);

                m_ribbonType = (ushort)((m_jobInformationData[5] << 8) + m_jobInformationData[4]);
                m_bytesPerLine = (ushort)((m_jobInformationData[13] << 8) + m_jobInformationData[12]);
                m_compressionFlag = (ushort)((m_jobInformationData[15] << 8) + m_jobInformationData[14]);
                m_inputHopper = (ushort)((m_jobInformationData[21] << 8) + m_jobInformationData[20]);
                m_filmType = (ushort)((m_jobInformationData[27] << 8) + m_jobInformationData[26]);

                // Fields from offset 28 on are read only when the data is long enough. Shorter
                // sections leave them zero, and a zero PanelDataFormat means line data has no
                // extra header bytes.
                if (m_jobInformationDataSize > 28)
                {
                    m_panelDataFormat = (ushort)((m_jobInformationData[29] << 8) + m_jobInformationData[28]);
                }
                if (m_jobInformationDataSize > 30)
                {
                    m_cardThickness = (ushort)((m_jobInformationData[31] << 8) + m_jobInformationData[30]);
                }
                if (m_jobInformationDataSize > 32)
                {
                    m_heatHistoryAlg = (ushort)((m_jobInformationData[33] << 8) + m_jobInformationData[32]);
                }
                if (m_jobInformationDataSize > 34)
                {
                    m_numCopies = (ushort)((m_jobInformationData[35] << 8) + m_jobInformationData[34]);
                }
                if (m_jobInformationDataSize > 36)
                {
                    m_printingDisabled = (ushort)((m_jobInformationData[37] << 8) + m_jobInformationData[36]);
                }
                if (m_jobInformationDataSize > 38)
                {
                    m_printSpeedMode = (ushort)((m_jobInformationData[39] << 8) + m_jobInformationData[38]);
                }
                if (m_jobInformationDataSize > 40)
                {
                    m_colorMode = (ushort)((m_jobInformationData[41] << 8) + m_jobInformationData[40]);
                }
                if (m_jobInformationDataSize > 42)
                {
                    byte[] jobNameCString;
                    Encoding ascii = new ASCIIEncoding();

                    // The name is up to 32 bytes from offset 42, copied up to and including the
                    // first zero byte. The 33-byte buffer starts zeroed and GetString converts all
                    // 33 bytes, so the string keeps the trailing zero characters.
                    jobNameCString = new byte[33];
                    Array.Clear(jobNameCString, 0, 33);
                    int i = 42;
                    for (int j = 0; j < 32; j++)
                    {
                        jobNameCString[j] = m_jobInformationData[i];
                        if (m_jobInformationData[i] == 0)
                            break;
                        i += 1;
                    }
                    m_jobName = ascii.GetString(jobNameCString);
                }

                this.m_jobUtilityDataSize = (ushort)((thePayload[m_jobInformationDataSize + 3] << 8) + thePayload[m_jobInformationDataSize + 2]);
                m_jobUtilityData = new byte[m_jobUtilityDataSize];
                Array.Copy(thePayload, m_jobInformationDataSize + 6, m_jobUtilityData, 0, m_jobUtilityDataSize);
            }

            public ushort RibbonType
            {
                get
                {
                    return this.m_ribbonType;
                }
                set
                {
                    this.m_ribbonType = value;
                }
            }

            public ushort BytesPerLine
            {
                get
                {
                    return this.m_bytesPerLine;
                }
            }

            public ushort CompressionFlag
            {
                get
                {
                    return this.m_compressionFlag;
                }
            }

            public ushort PanelDataFormat
            {
                get
                {
                    return this.m_panelDataFormat;
                }
                set
                {
                    this.m_panelDataFormat = value;
                }
            }
        }

        /// <summary>
        /// Reads pre-transfer settings: a 2-byte length, two required temperatures, and up to four
        /// optional fields, each read only when the length reaches past its offset.
        /// </summary>
        private class PreTransferSection
        {
            private ushort m_dataSize;
            private byte[] m_data;

            private ushort m_transferTemp;
            private ushort m_flattenerTemp;
            private ushort m_flattenerEnable;
            private short m_flattenerTempOffset;
            private short m_flattenerDwellOffset;
            private ushort m_flattenerDelay;

            public PreTransferSection(byte[] thePayload)
            {
                this.m_dataSize = (ushort)((thePayload[1] << 8) + thePayload[0]);
                m_data = new byte[m_dataSize];
                Array.Copy(thePayload, 2, m_data, 0, m_dataSize);

                this.m_transferTemp = (ushort)((m_data[1] << 8) + m_data[0]);
                this.m_flattenerTemp = (ushort)((m_data[3] << 8) + m_data[2]);

                if (m_dataSize > 4)
                {
                    m_flattenerEnable = (ushort)((m_data[5] << 8) + m_data[4]);
                }
                if (m_dataSize > 6)
                {
                    // The offsets are read as signed values: bytes F6 FF give −10.
                    m_flattenerTempOffset = (short)((m_data[7] << 8) + m_data[6]);
                }
                if (m_dataSize > 8)
                {
                    m_flattenerDwellOffset = (short)((m_data[9] << 8) + m_data[8]);
                }
                if (m_dataSize > 10)
                {
                    m_flattenerDelay = (ushort)((m_data[11] << 8) + m_data[10]);
                }
            }
        }

        /// <summary>
        /// Reads the magnetic encoding header. The first 16 data bytes are required; the
        /// calibration flag is read only when more bytes follow.
        /// </summary>
        private class MagEncodeHeaderSection
        {
            private ushort m_dataSize;
            private byte[] m_data;

            private ushort m_trackTOFOffset;
            private ushort m_trackEOFOffset;
            private ushort m_encodingMode;
            private ushort m_coercivity;
            private ushort m_tryCount;
            private ushort m_autoEjectFlag;
            private ushort m_numberOfTracks;
            private ushort m_readOnlyFlag;
            private ushort m_calibrateTOFFlag;

            public MagEncodeHeaderSection(byte[] thePayload)
            {
                this.m_dataSize = (ushort)((thePayload[1] << 8) + thePayload[0]);
                m_data = new byte[m_dataSize];
                Array.Copy(thePayload, 2, m_data, 0, m_dataSize);

                this.m_trackTOFOffset = (ushort)((m_data[1] << 8) + m_data[0]);
                this.m_trackEOFOffset = (ushort)((m_data[3] << 8) + m_data[2]);
                this.m_encodingMode = (ushort)((m_data[5] << 8) + m_data[4]);
                this.m_coercivity = (ushort)((m_data[7] << 8) + m_data[6]);
                this.m_tryCount = (ushort)((m_data[9] << 8) + m_data[8]);
                this.m_autoEjectFlag = (ushort)((m_data[11] << 8) + m_data[10]);
                this.m_numberOfTracks = (ushort)((m_data[13] << 8) + m_data[12]);
                this.m_readOnlyFlag = (ushort)((m_data[15] << 8) + m_data[14]);
                if (m_data.Length > 16)
                {
                    this.m_calibrateTOFFlag = (ushort)((m_data[17] << 8) + m_data[16]);
                }
            }
        }

        /// <summary>
        /// A track section has no length prefix: a 2-byte track number, a 2-byte density, and then
        /// the rest of the section buffer as track data. This relies on the section buffer being
        /// sized exactly to the section.
        /// </summary>
        private class MagEncodeTrackSection
        {
            private ushort m_trackNumber;
            private ushort m_density;
            private byte[] m_trackData;

            public MagEncodeTrackSection(byte[] thePayload)
            {
                this.m_trackNumber = (ushort)((thePayload[1] << 8) + thePayload[0]);
                this.m_density = (ushort)((thePayload[3] << 8) + thePayload[2]);

                this.m_trackData = new byte[thePayload.Length - 4];

                Array.Copy(thePayload, 4, m_trackData, 0, thePayload.Length - 4);
            }

            public ushort TrackNumber
            {
                get
                {
                    return this.m_trackNumber;
                }
            }

            public ushort Density
            {
                get
                {
                    return this.m_density;
                }
            }

            public byte[] TrackData
            {
                get
                {
                    return this.m_trackData;
                }
            }
        }

        /// <summary>
        /// Reads a panel header. It starts with a 2-byte length L and the fields at fixed offsets.
        /// The pre- and post-section utility data sizes sit at L+2 and L+4, and the two blocks
        /// follow back to back from L+6.
        /// </summary>
        internal class PanelHeaderSection
        {
            private byte[] m_panelHeaderData;
            private ushort m_panelHeaderDataSize;
            private ushort m_panelNumber;
            private ushort m_panelSide;
            private ushort m_panelColor;
            private ushort m_panelHeatOffset;
            private ushort m_panelTofOffset;
            private ushort m_panelLineCount;
            private uint m_totalPanelSize;
            private ushort m_preSectionUtilityDataSize;
            private ushort m_postSectionUtilityDataSize;
            private byte[] m_preSectionUtilityData;
            private byte[] m_postSectionUtilityData;

            public PanelHeaderSection(byte[] thePayload)
            {
                m_panelHeaderDataSize = (ushort)((thePayload[1] << 8) + thePayload[0]);
                m_panelHeaderData = new byte[m_panelHeaderDataSize];
                Array.Copy(thePayload, 2, m_panelHeaderData, 0, m_panelHeaderDataSize);

                m_panelNumber = (ushort)((m_panelHeaderData[1] << 8) + m_panelHeaderData[0]);
                m_panelSide = (ushort)((m_panelHeaderData[3] << 8) + m_panelHeaderData[2]);
                m_panelColor = (ushort)((m_panelHeaderData[5] << 8) + m_panelHeaderData[4]);
                m_panelHeatOffset = (ushort)((m_panelHeaderData[7] << 8) + m_panelHeaderData[6]);
                // Top-of-form offset, turned into blank lines by ConvertTOFOffsetToLines.
                m_panelTofOffset = (ushort)((m_panelHeaderData[9] << 8) + m_panelHeaderData[8]);
                m_panelLineCount = (ushort)((m_panelHeaderData[11] << 8) + m_panelHeaderData[10]);
                // 32-bit little-endian total from bytes 12 to 15.
                m_totalPanelSize = (((uint)m_panelHeaderData[15]) << 24) +
                    (((uint)m_panelHeaderData[14]) << 16) +
                    (((uint)m_panelHeaderData[13]) << 8) +
                    ((uint)m_panelHeaderData[12]);

                m_preSectionUtilityDataSize = (ushort)((thePayload[m_panelHeaderDataSize + 3] << 8) + thePayload[m_panelHeaderDataSize + 2]);
                m_postSectionUtilityDataSize = (ushort)((thePayload[m_panelHeaderDataSize + 5] << 8) + thePayload[m_panelHeaderDataSize + 4]);
                m_preSectionUtilityData = new byte[m_preSectionUtilityDataSize];
                Array.Copy(thePayload, 6 + m_panelHeaderDataSize, m_preSectionUtilityData, 0, m_preSectionUtilityDataSize);
                m_postSectionUtilityData = new byte[m_postSectionUtilityDataSize];
                Array.Copy(thePayload, 6 + m_panelHeaderDataSize + m_preSectionUtilityDataSize, m_postSectionUtilityData, 0, m_postSectionUtilityDataSize);
            }

            public ushort PanelNumber
            {
                get
                {
                    return this.m_panelNumber;
                }
                set
                {
                    this.m_panelNumber = value;
                }
            }

            public ushort PanelSide
            {
                get
                {
                    return this.m_panelSide;
                }
                set
                {
                    this.m_panelSide = value;
                }
            }

            public ushort PanelColor
            {
                get
                {
                    return this.m_panelColor;
                }
            }

            public ushort PanelHeatOffset
            {
                get
                {
                    return this.m_panelHeatOffset;
                }
                set
                {
                    this.m_panelHeatOffset = value;
                }
            }

            public ushort PanelTofOffset
            {
                get
                {
                    return this.m_panelTofOffset;
                }
                set
                {
                    this.m_panelTofOffset = value;
                }
            }

            public ushort PanelLineCount
            {
                get
                {
                    return this.m_panelLineCount;
                }
            }

            public uint TotalPanelSize
            {
                get
                {
                    return this.m_totalPanelSize;
                }
                set
                {
                    this.m_totalPanelSize = value;
                }
            }

            /// <summary>
            /// Panel colour codes. Rasters are kept for yellow, magenta, cyan, both blacks,
            /// inhibit, fluorescent, resin scramble and rewritable write; overlay affects only page
            /// switching.
            /// </summary>
            public enum Color : ushort
            {
                eNO_COLOR = 0,
                eYELLOW = 1,
                eMAGENTA = 2,
                eCYAN = 3,
                eBLACK_RESIN = 4,
                eBLACK_DYE = 5,
                eHEAT_SEAL = 6,
                eOVERLAY = 7,
                eSMARTSHIELD = 8,
                eFLORESCENT = 9,
                eINHIBIT = 10,
                eREWRITABLE_ERASE = 11,
                eREWRITABLE_WRITE = 12,
                eRESIN_SCRAMBLE = 13
            }

            /// <summary>
            /// Side codes; ParseJobSection casts PanelSide straight to CardSideType rather than
            /// going through this enum.
            /// </summary>
            public enum Side : ushort
            {
                eNO_SIDE = 0,
                eFIRST_SIDE = 1,
                eSECOND_SIDE = 2
            }
        }

        /// <summary>
        /// One decoded line: a zeroed buffer of BytesPerLine bytes, filled in order, plus the
        /// number of times it repeats. Bytes that are never written stay zero.
        /// </summary>
        private class PanelLineData
        {
            private ushort m_lineRepeatCount;
            private byte[] m_data;
            private int m_dataPointer;

            public PanelLineData(int bytesPerLine)
            {
                m_data = new byte[bytesPerLine];
                Array.Clear(this.m_data, 0, bytesPerLine);
            }

            public byte[] Data
            {
                get
                {
                    return this.m_data;
                }
            }

            /// <summary>
            /// Appends at the next position. The decoders stop adding once BytesPerLine bytes are
            /// counted, so a line never takes more than its width.
            /// </summary>
            public void AddByte(byte dataByte)
            {
                m_data[m_dataPointer] = dataByte;
                m_dataPointer += 1;
            }

            public ushort LineRepeatCount
            {
                get
                {
                    return m_lineRepeatCount;
                }
                set
                {
                    m_lineRepeatCount = value;
                }
            }
        }
    }
}
