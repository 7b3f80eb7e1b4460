/*
 * Wraps a SurID_encoder drive object with command helpers for a card encoder that has a sweeping
 * shuttle and a positioned head. Most operations have two steps: simple_test packs an int
 * parameter low byte first into the shared m_buffer and sends a command number, then
 * get_status_array reads an eight-byte reply through that same buffer. Callers then build 16-bit
 * values from the reply as low + high * 256. Because every send and read reuses m_buffer, each
 * status read must follow its own command before another call overwrites the buffer.
 * get_drive_parameters fills cached fields that read-only properties expose, and the flash and
 * FPGA routines send larger payloads in chunks.
 */
using System;
using SurID_encoder_portal;
using System.IO;

namespace SurID_encoder_interface
{
    class CSurID_encoder_functions
    {
        /// <summary>
        /// Shared buffer for both commands and replies; every helper writes into it or reads from
        /// it by index, so its contents are only valid until the next call.
        /// </summary>
        private byte[] m_buffer;   
        private int m_buffer_size;
        private SurID_encoder m_theDrive;

        /// <summary>
        /// These cached values stay zero until get_drive_parameters runs, and they are not
        /// refreshed by any other method.
        /// </summary>
        int m_tracking_DAC_gain;
        int m_tracking_DAC_offset;
        int m_Xscale_toLoad_1stEdge_focAquire;
        int m_Xscale_fromLoad_1stEdge_focAquire;
        int m_Yscale_beam_atCardBottom;
        int m_Xscale_beam_atCardLeftEdge;
        int m_Xscale_pitch_nm;
        int m_Yscale_pitch_nm;

        /// <summary>
        /// Holds bytes 2–3 of the GET_XY_POSITION reply and is exposed as
        /// sweeper_count_at_load_position.
        /// </summary>
        int m_Xscale_shuttle_current;

        /// <summary>
        /// Asks the drive to report its servo state, then reads the reply; a nonzero byte 7 is
        /// taken to mean sweeping. A DriveException from the command is rethrown as Exception with
        /// a "Drive error:" prefix.
        /// </summary>
        public bool encoder_is_sweeping()
        {
            try
            { simple_test(SurID_command.SETUP_TO_REPORT_SERVO_STATE, 0); }
            catch (DriveException e) { throw new Exception("Drive error: " + e.Message); }
            catch (Exception m)
            { throw m; }

            byte[] status_info = new byte[8];
            try
            { get_status_array(ref status_info); }
            catch (Exception m) { throw m; }

            if (status_info[7] != 0)
                return true;

            return false;
        }

    /// <summary>
    /// Sends both stop targets and the sweep count, reads the current X position, and then starts
    /// the sweep. Each DriveException is rethrown as Exception with the drive's message.
    /// </summary>
    public void start_sweeping(int number_of_sweeps, int Xscale_toLoad_stopAt, int Xscale_fromLoad_stopAt)
        {
            DriveException e;
            Exception        m;

            try
            { simple_test(SurID_command.SET_XSCALE_TOLOAD_STOPAT,Xscale_toLoad_stopAt); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2;  throw m; }
            
            try
            { simple_test(SurID_command.SET_XSCALE_FROMLOAD_STOPAT,Xscale_fromLoad_stopAt); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw m; }

            // Caps the count at two bytes so the upper two bytes packed by simple_test are zero;
            // negative counts are not clamped.
            if (number_of_sweeps > 65535)
                number_of_sweeps = 65535;

            try
            { simple_test(SurID_command.SET_NUMBER_OF_SWEEPS, number_of_sweeps); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw m; }

            try
            { simple_test(SurID_command.GET_XY_POSITION, 0); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw m; }
            
            byte[] status_info = new byte[8];

            try
            { get_status_array(ref status_info); }
            catch (Exception m2) { m = m2; throw m; }

            // X position from reply bytes 0 (low) and 1 (high); for example, 0x10 and 0x02 give 16
            // + 512 = 528.
            int head_position = status_info[0] + status_info[1] * 256;

            int sweep_direction;
            // Picks direction 1 when the head is farther from the to-load stop than from the
            // from-load stop. For example, position 1000 with stops 200 and 1500 gives 800 > 500,
            // so 1; a tie gives 0.
            if (Math.Abs(head_position - Xscale_toLoad_stopAt) > Math.Abs(head_position - Xscale_fromLoad_stopAt))
                sweep_direction = 1;
            else
                sweep_direction = 0;

            try
            { simple_test(SurID_command.START_SWEEP, sweep_direction); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw m; }
        }

    /// <summary>
    /// Derives sweep stop targets from card edge positions. Bytes 4–5 of the GET_PATTERN_WRT_PARMS
    /// reply give the end position and bytes 6–7 give the begin position. Byte 0 of the
    /// RETURN_MISC_PARAMETERS reply is then added to begin and subtracted from end. For example,
    /// begin 300, end 9000 and byte 20 give 320 and 8980.
    /// </summary>
    public void card_sweep_targets_for_focusing(ref int Xscale_toLoad_stopAt, ref int Xscale_fromLoad_stopAt)
        {
            int end_of_card_head_position;
            int begin_card_head_position;

            DriveException e;
            Exception m;

            try
            {simple_test(SurID_command.GET_PATTERN_WRT_PARMS, 0);}
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw m; }

            byte[] status_info = new byte[8];

            try
            {get_status_array(ref status_info);}
            catch (Exception m2) { m = m2; throw m; }

            end_of_card_head_position = status_info[4] + status_info[5] * 256;
            begin_card_head_position = status_info[6] + status_info[7] * 256;

            try
            { simple_test(SurID_command.RETURN_MISC_PARAMETERS, 0); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw m; }

            // Reuses status_info, so the first reply is overwritten here; that is why both
            // positions are copied out above first.
            try
            { get_status_array(ref status_info); }
            catch (Exception m2) { m = m2; throw m; }

            Xscale_toLoad_stopAt = begin_card_head_position + status_info[0]; 
            Xscale_fromLoad_stopAt = end_of_card_head_position - status_info[0]; 
        }

    /// <summary>
    /// Maps the flag to 1 or 0 as the CLOSE_FOCUS_LOOP parameter.
    /// </summary>
    public void close_the_focus_loop(bool use_edge_detection)
        {
            int closure_int = (use_edge_detection == true) ? 1 : 0;

            try
            { simple_test(SurID_command.CLOSE_FOCUS_LOOP, closure_int); }
            catch (DriveException m) { throw new Exception("Drive error: " + m.Message); }
            catch (Exception m2) { throw m2; }
         }

    public void open_the_focus_loop()
        {
            try
            { simple_test(SurID_command.OPEN_FOCUS_LOOP, 0); }
            catch (DriveException m) { throw new Exception("Drive error: " + m.Message); }
            catch (Exception m2) { throw m2; }
        }

    /// <summary>
    /// Returns the head (Y-scale) position from bytes 4–5 of the GET_XY_POSITION reply, the same
    /// layout XY_position_and_state decodes.
    /// </summary>
    public int Yscale_head_current()
        {
            try
            { 
                simple_test(SurID_command.GET_XY_POSITION, 0);
            }
            catch (DriveException m) { throw new Exception("Drive error: " + m.Message); }
            catch (Exception m2) { throw m2; }

            byte[] status_info = new byte[8];
            
            try
            { get_status_array(ref status_info); }
            catch (Exception m) { throw m; }

            return status_info[4] + (status_info[5] *256);
   }

    /// <summary>
    /// Decodes the GET_SHUTTLE_CARD_REFERENCES reply. Bytes 0–1 are negated into the card-bottom Y
    /// value and bytes 2–3 give the card-edge X. Bytes 4–5 and 6–7 are multiplied by ten into the
    /// pitches, so a raw 25 becomes 250. Non-drive exceptions get a "System Error:" prefix.
    /// </summary>
    public void card_origin_and_head_positions(ref int Xscale_beamAt_cardEdge, ref int Yscale_beamAt_cardBottom, ref int Xscale_pitch_nm, ref int Yscale_pitch_nm)
        {
            DriveException e;
            Exception m;

            try
            { simple_test(SurID_command.GET_SHUTTLE_CARD_REFERENCES,0); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2;  throw new Exception("System Error: " + m.Message); }

            byte[] status_info = new byte[8];

            try
            { get_status_array(ref status_info); }
            catch (DriveException f) { e = f; throw new Exception("Drive error: " + e.Message); }
            catch (Exception m2) { m = m2; throw new Exception("System Error: " + m.Message); }

            Yscale_beamAt_cardBottom = status_info[0] + status_info[1] * 256;
            Yscale_beamAt_cardBottom = -Yscale_beamAt_cardBottom;
            Xscale_beamAt_cardEdge = status_info[2] + status_info[3] * 256;
            Xscale_pitch_nm = 10 * (status_info[4] + status_info[5] * 256);
            Yscale_pitch_nm = 10 * (status_info[6] + status_info[7] * 256);
        }

        /// <summary>
        /// Sends the count as the SEEK_TO_TRACK_FROM_HOME parameter, so all four bytes of the int
        /// are packed.
        /// </summary>
        public void move_head_to_scale_crossing(int head_scale_crossing_cnt)
        {
            try
            {
                simple_test(SurID_command.SEEK_TO_TRACK_FROM_HOME, head_scale_crossing_cnt);
            }
            catch (DriveException m) { throw new Exception("Drive error: " + m.Message); }
            catch (Exception m2) { throw new Exception("System Error: " + m2.Message); }
      }

        public void HomeTheHead()
        {
            try
            {
                simple_test(SurID_command.HOME_HEAD, 0);
            }
            catch (DriveException m) { throw new Exception("Drive error: " + m.Message); }
            catch (Exception m2) { throw new Exception("System Error: " + m2.Message); }
          }
 
        /// <summary>
        /// Decodes the whole GET_XY_POSITION reply into three unsigned 16-bit values (X, load,
        /// head) followed by two flags: byte 6 equal to zero means the sweeper is idle, and a
        /// nonzero byte 7 means the head is servoing on the scale.
        /// </summary>
        public void XY_position_and_state(ref     int X_position,
                                          ref     int load_position,
                                          ref     int head_position,
                                          ref     bool sweeper_idle,
                                          ref     bool head_servoing_on_scale)

        {
             try
             { simple_test(SurID_command.GET_XY_POSITION, 0); }
             catch (DriveException m) { throw new Exception("Drive error: " + m.Message); }
             catch (Exception m2) { throw new Exception("System Error: " + m2.Message); }
            
             byte[] status_info = new byte[8];

            try
            { get_status_array(ref  status_info); }
            catch (Exception m2) { throw new Exception("System Error: " + m2.Message); }
           
            // The sum is at most 255 + 255 * 256 = 65535, so each value lies in 0–65535.
            X_position = (ushort)(status_info[0] + status_info[1] * 256);
            load_position = (ushort)(status_info[2] + status_info[3] * 256);
            head_position = (ushort)(status_info[4] + status_info[5] * 256);

            if (status_info[6] == 0)
                sweeper_idle = true;
            else
                sweeper_idle = false;

            if (status_info[7] != 0)
                head_servoing_on_scale = true;
            else
                head_servoing_on_scale = false;
        }

        /// <summary>
        /// The buffer size comes from the drive. Flash packets write up to index 516 (5 + 128 * 4 -
        /// 1), and a full FPGA chunk writes up to index 4102, so the buffer must be at least that
        /// long for those routines.
        /// </summary>
        public CSurID_encoder_functions(SurID_encoder theDrive) 
        {
            m_theDrive = theDrive;
            m_buffer_size = m_theDrive.format5bytes;
            m_buffer = new byte[m_buffer_size];
        }

        public int command_buffer_size()
        { return m_buffer_size; }


        /// <summary>
        /// Sends both FOCAQR setup commands with a zero parameter, then reads three replies in turn
        /// into the cached fields. Each read follows its own command because the buffer is shared.
        /// Any failure is rethrown as a plain Exception carrying only the message, so the
        /// DriveException type is lost.
        /// </summary>
        public void get_drive_parameters()
        {
            try
            {
                 simple_test(SurID_command.SET_XSCALE_TOLOAD_1ST_EDGE_FOCAQR, 0);
                 simple_test(SurID_command.SET_XSCALE_TOLOAD_2ND_EDGE_FOCAQR, 0);

                 simple_test(SurID_command.GET_PATTERN_WRT_PARMS, 0);

                 byte[] status_info = new byte[8];
                 get_status_array(ref status_info);

                 m_tracking_DAC_gain = status_info[0] + status_info[1] * 256;
                 m_tracking_DAC_offset = status_info[2] + status_info[3] * 256;
                 m_Xscale_toLoad_1stEdge_focAquire = status_info[4] + status_info[5] * 256;
                 m_Xscale_fromLoad_1stEdge_focAquire = status_info[6] + status_info[7] * 256;

                 simple_test(SurID_command.GET_SHUTTLE_CARD_REFERENCES, 0);

                 get_status_array(ref status_info);

                 // Negated, as in card_origin_and_head_positions.
                 m_Yscale_beam_atCardBottom = - 1 *(status_info[0] + status_info[1] * 256);
                 m_Xscale_beam_atCardLeftEdge = status_info[2] + status_info[3] * 256;
                 m_Xscale_pitch_nm = 10 * (status_info[4] + status_info[5] * 256);
                 m_Yscale_pitch_nm = 10 * (status_info[6] + status_info[7] * 256);

                 simple_test(SurID_command.GET_XY_POSITION, 0);

                 get_status_array(ref status_info);

                 // Only bytes 2–3 (the load position) of this reply are kept.
                 m_Xscale_shuttle_current = status_info[2] + status_info[3] * 256;
             }

            catch (Exception m) {   throw new Exception(m.Message); }
           }

        /// <summary>
        /// These properties return values cached by the last get_drive_parameters call.
        /// </summary>
        public int tracking_DAC_gain
        { get { return m_tracking_DAC_gain; } }

        public int tracking_DAC_offset
        { get { return m_tracking_DAC_offset; } }

        public int Xscale_toLoad_1stEdge_focAquire
        { get { return m_Xscale_toLoad_1stEdge_focAquire; } }

        public int Xscale_fromLoad_1stEdge_focAquire
        { get { return m_Xscale_fromLoad_1stEdge_focAquire; } }

        public int Yscale_beam_atCardBottom
        { get { return m_Yscale_beam_atCardBottom; } }

        public int  Xscale_beam_atCardLeftEdge
        { get { return m_Xscale_beam_atCardLeftEdge; } }

        public int Xscale_pitch_nm
        { get { return m_Xscale_pitch_nm; } }

        public int Yscale_pitch_nm 
        { get { return m_Yscale_pitch_nm; } }

        /// <summary>
        /// The name differs from the backing field; it returns bytes 2–3 of the GET_XY_POSITION
        /// reply.
        /// </summary>
        public int sweeper_count_at_load_position 
        {get {return m_Xscale_shuttle_current;} }  

        /// <summary>
        /// Passes the caller's buffer straight to the drive and returns the drive's result.
        /// </summary>
        public int send_SurID_command (byte command_number, byte [] buffer)
        {
            return m_theDrive.SurID_command(command_number, buffer);
        }

        /// <summary>
        /// Splits the parameter into four bytes, low first, in m_buffer[0..3]; for example,
        /// 0x00012345 becomes 45 23 01 00. Later bytes keep whatever the previous call left there.
        /// On a DriveException it appends the drive's function status and rethrows it still as
        /// DriveException, which the callers above catch separately.
        /// </summary>
        public void simple_test(byte test_number, int parameter)
        {
            int lsb;
            int msb;
            int mlow;
            int mhigh;

             
            lsb = parameter & 0x000000ff;
            msb = (parameter & 0x0000ff00) >> 8;
            mlow = (parameter & 0x00ff0000) >> 16;
            // The uint mask promotes the expression to long, so a negative parameter still yields
            // its top byte in 0–255 (-1 gives 255).
            mhigh = (int)((parameter & 0xff000000) >> 24);

            m_buffer[0] = (byte)lsb;
            m_buffer[1] = (byte)msb;
            m_buffer[2] = (byte)mlow;
            m_buffer[3] = (byte)(mhigh);
             
            try //  Note that it sends the 8-byte format 
            { m_theDrive.sendLscWriteCommand(test_number, 0, 1, 5, m_buffer); }
            catch (DriveException e)
            { 
                string status_string = m_theDrive.getFunctionStatus();  // This is the status query for the USB board//
                throw new DriveException("SurID USB command error (" +  e.Message + "):\n" + status_string);	 
            }
            catch (Exception m) { throw m; }
        }

        public int return_the_Asc_status()
        {
            return m_theDrive.return_Asc_status();
        }

        /// <summary>
        /// Sends the same kind of write as simple_test, but the caller supplies the whole buffer.
        /// </summary>
        public void test_using_array (byte test_number, byte [] buffer)
        {
            try //  Note that it sends the 8-byte format 
            { m_theDrive.sendLscWriteCommand(test_number, 0, 1, 5, buffer); }
            catch (DriveException e)
            { 
                string status_string = m_theDrive.getFunctionStatus();  // This is the status query for the USB board//
                throw new DriveException("SurID USB command error (" +  e.Message + "):\n" + status_string);	 
            }
            catch (Exception m) { throw m; }
        }

        /// <summary>
        /// Reads a reply into m_buffer and returns its first two bytes as an unsigned 16-bit value.
        /// A DriveException is rethrown as a plain Exception.
        /// </summary>
        public void get_status (ref ushort parameter) 
        {
            try //  Note that it sends the 8-byte format 
            { m_theDrive.getSurIDinformation(m_buffer); }
            catch (DriveException e)
            { 
                string status_string = m_theDrive.getFunctionStatus();  // This is the status query for the USB board//
                throw new Exception("SurID USB command error (" +  e.Message + "): " + status_string);	 
            }
            catch (Exception m) { throw m; }

            parameter = (ushort)(m_buffer[0] + (m_buffer[1] * 256));
 
        }

        /// <summary>
        /// Copies only the first eight reply bytes, so status_array needs at least eight elements.
        /// </summary>
        public void get_status_array(ref byte[] status_array)
        {
            try //  Note that it sends the 8-byte format 
            { m_theDrive.getSurIDinformation(m_buffer); }
            catch (DriveException e)
            {
                string status_string = m_theDrive.getFunctionStatus();  // This is the status query for the USB board//
                throw new Exception("SurID USB command error (" + e.Message + "): " + status_string);
            }
            catch (Exception m) { throw m; }

            for (int i = 0; i < 8; i++)
                status_array[i] = m_buffer[i];
        }

        /// <summary>
        /// Sends values in packets of up to 128. Byte 0 is 1 on the first packet and 0 after it,
        /// bytes 1–2 hold the sector, byte 3 the count and byte 4 zero. Each value then takes four
        /// bytes: its index (low, high) and the value (low, high). For example, 300 values go as
        /// 128, 128 and 44, with indexes 0–299. Zero values return without sending anything.
        /// </summary>
        public void write_values_to_flash_sector(ushort flash_sector, ushort number_of_values, ref ushort[] the_values)
        {
            byte[] status_array = new byte[10];

            m_buffer[0] = 1;

            m_buffer[1] = (byte)(flash_sector % 256);
            // Subtracting the low byte before dividing gives the high byte; 509 gives low 253 and
            // high 1.
            m_buffer[2] = (byte)((flash_sector - m_buffer[1]) / 256);
       
            ushort index = 0;        //  Index for the_values

            while (true)
            {
                if (number_of_values == 0)
                    return;

                byte num_of_vals;
                if (number_of_values > 128)
                    num_of_vals = 128;
                else
                    num_of_vals = (byte)number_of_values;

                m_buffer[3]  = (byte)(num_of_vals);
                m_buffer[4] = 0;

                ushort counter = 5; // start writing values in 5th byte
                ushort i; 
                for (i = 0; i < num_of_vals; i++)
                {
                    m_buffer[counter++] = (byte)(index & 0xff);
                    m_buffer[counter++] = (byte)((index & 0xff00) >> 8);    
                    // the_values must hold at least number_of_values entries.
                    m_buffer[counter++] = (byte)(the_values[index] & 0xff);
                    m_buffer[counter++] = (byte)((the_values[index] & 0xff00) >> 8);
                    index++;
                }

                try //  This sends the command string
                { m_theDrive.sendLscWriteCommand(SurID_command.WRITE_FLASH_SECTOR, 0, 1, 5, m_buffer); }
                 catch (DriveException e)
               { throw e; }
                catch (Exception m) { throw m; }
 
                //wait for flash operation to complete

                int timeout_counter = 0;
                
                // Polls every 200 ms until status byte 0 reads zero. More than 100 nonzero polls,
                // about 20 seconds, throws.
                while (true)
                {
                    System.Threading.Thread.Sleep(200);

                    try
                    { m_theDrive.getSurIDinformation(status_array); }
                    catch (DriveException e)
                    { throw e; }
                    catch (Exception m) { throw m; }

                    if (status_array[0] == 0)  //  0 signifies back to normal
                    {
                        break; // out of while
                    }
                    else // wait some more
                    {
                        timeout_counter++;
                        if (timeout_counter > 100) // timeout after 20 seconds
                            throw new Exception("Waiting too long for USB flash operation");
                     }
                }
                               
                 number_of_values -= num_of_vals;

                // Clears the marker so only the first packet carries 1.
                m_buffer[0] = 0;

            }
        }

        /// <summary>
        /// Reads the whole file, sends ERASE_FPGA_PROGRAM with the file length as four bytes, then
        /// sends chunks of up to 4096 bytes. Each chunk holds the start offset (bytes 0–3), the
        /// length (bytes 4–5) and the data from byte 6. A 10000-byte file goes as 4096 at 0, 4096
        /// at 4096 and 1808 at 8192. An empty file still sends the erase and one zero-length
        /// transfer.
        /// </summary>
        public void FPGA_program_data_to_flash(string fileName)
        {
            // Step 1: Read the file
            byte[] firmware_data; 
            Exception m;

            using (BinaryReader binary_reader = new BinaryReader(File.OpenRead(fileName)))
            {
                try
                { firmware_data = binary_reader.ReadBytes((int)(binary_reader.BaseStream.Length)); }
                catch (Exception m2) {m = m2; throw m; }
            }

            // Step 2: Erase the page
            m_buffer[0] = (byte)firmware_data.Length;   // low 32 bits
            m_buffer[1] = (byte)((firmware_data.Length & 0xff00) >> 8);
            m_buffer[2] = (byte)((firmware_data.Length & 0xff0000) >> 16);
            m_buffer[3] = (byte)((firmware_data.Length & 0xff000000) >> 24);
            DriveException e;

            try  //  This sends the command string
            { m_theDrive.sendLscWriteCommand(SurID_command.ERASE_FPGA_PROGRAM, 0, 1, 5, m_buffer); }
            catch (DriveException m1) { e = m1; throw e; }
            catch (Exception m2) { m = m2; throw m; }

            // Step 3:  Start transferring
            int bytes_remaining = firmware_data.Length;

            ushort xfer_length;     // This number offered for transfer to FLASH
            ushort even_length;     // This number required for transfer to USB board
            int start_pointer = 0;  // sum of previous xfer_length
            int transfer_number;

            int firmware_index = 0;
            while (true)
            {
                if (bytes_remaining > 4096)
                    xfer_length = 4096;
                else
                    xfer_length = (ushort)bytes_remaining;
                
                if ((xfer_length & 0x1) == 1)   //  xfer_length is odd;
                    even_length = (ushort)((xfer_length + 1) >> 1);
                else
                    even_length = (ushort)((xfer_length) >> 1);

                m_buffer[0] = (byte)(start_pointer & 0xff);   // low 32 bits
                m_buffer[1] = (byte)((start_pointer & 0xff00) >> 8);
                m_buffer[2] = (byte)((start_pointer & 0xff0000) >> 16);
                m_buffer[3] = (byte)((start_pointer & 0xff000000) >> 24);

                m_buffer[4] = (byte)(xfer_length & 0xff);  // low 16 bits
                m_buffer[5] = (byte)((xfer_length & 0xff00) >> 8);
               
                for (transfer_number = 0; transfer_number < xfer_length; transfer_number++)
                    m_buffer[transfer_number + 6] = firmware_data[firmware_index++];

                // Writes one zero byte directly after the chunk's data.
                m_buffer[transfer_number + 6] = 0;

                try //  This sends the command string
                { m_theDrive.sendLscWriteCommand(SurID_command.XFER_FPGA_PROGRAM_BYTES, 0, 1, 5, m_buffer); }
                catch (DriveException m1) { e = m1; throw e; }
                catch (Exception m2) { m = m2; throw m; }


                // Stops once every file byte has been copied; the offset and remaining count only
                // advance when more data is left.
                if (!(firmware_index < firmware_data.Length))
                    break;
                else
                {
                    bytes_remaining -= xfer_length;
                    start_pointer += xfer_length;
                }
 
            }
        }

        /// <summary>
        /// Forwards to the drive and rethrows its DriveException.
        /// </summary>
        public void Eject()
        {
            try
            { m_theDrive.Eject(); }                
            catch (DriveException e) { throw e; }
        }

           }
}
