/*
 * Wraps the native SurID encoder library for one drive index. Static helpers count the attached
 * encoders and read serial numbers, while instance methods send commands, read data and status,
 * and upload images in 0x8000-byte chunks. The drive index given to the constructor is passed to
 * every instance call. Command, data, status, image and inquiry calls turn a non-zero return into
 * an exception by checking Win32Status, then UsbStatus, then SurIdStatus. Only the last of these
 * raises encoder_exception, so callers can tell an error reported by the encoder from a transport
 * failure. The encoder_status overload with ref parameters is the exception: it returns the codes
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace SurID_USB_interface{
	public class CSurID_USB_interface : CSurID_USB_interface_base{
	    /// <summary>
	    /// Stored exactly as given to the constructor and passed as DriveIndex to every instance
	    /// call.
	    /// </summary>
	    byte m_driveIndex;
        string m_serial_number;

        /// <summary>
        /// Calls GetNumberOfDrives twice and throws if either call returns non-zero; the count
        /// itself is discarded. A non-zero first return is thrown and then caught by the same try,
        /// so it reaches the caller as "Error calling GetNumberOfDrives: calling
        /// GetNumberOfDrives".
        /// </summary>
        public CSurID_USB_interface(byte driveIndex){
            // initialize the encoder dll
            m_driveIndex = driveIndex;

            CMD_STATUS cmdStatus = new CMD_STATUS();
            byte byNumberOfDrives = new byte();
            int iRet;
            try{
                iRet = GetNumberOfDrives(ref cmdStatus, ref byNumberOfDrives);
                if(iRet != 0)
                    throw new Exception("Error calling GetNumberOfDrives");
            }
            catch(Exception ex){
                throw new Exception(ex.Message + ": calling GetNumberOfDrives");
            }

            // do the actual call
            iRet = GetNumberOfDrives(ref cmdStatus, ref byNumberOfDrives);
            if(iRet != 0)
                throw new Exception("Error calling GetNumberOfDrives");
        }

        // static methods so we can use them without creating an object

        static public int GetEncoderCount(){
            // initialize the encoder dll

            CMD_STATUS cmdStatus = new CMD_STATUS();
            // Uses the same two-call sequence as the constructor, but is static, so no drive index
            // is needed. It returns the count from the second call, widened from byte to int, so
            // the result is at most 255.
            byte byNumberOfDrives = new byte();
            try{
                int iRet = GetNumberOfDrives(ref cmdStatus, ref byNumberOfDrives);
                if(iRet != 0)
                    throw new Exception("Error calling GetNumberOfDrives");
            }
            catch(Exception ex){
                throw new Exception(ex.Message + ": calling GetNumberOfDrives");
            }

            // do the actual call
            int iRet2 = GetNumberOfDrives(ref cmdStatus, ref byNumberOfDrives);
            if(iRet2 != 0)
                throw new Exception("Error calling GetNumberOfDrives");

            return byNumberOfDrives;
        }
        /// <summary>
        /// Returns the drive's serial number as decimal text, or an empty string when bit 0 of the
        /// returned flags is clear. The native call receives no buffer lengths, so the 255-byte
        /// port and hub buffers and the 8-byte serial buffer limit what it may write.
        /// </summary>
        static public string GetSerialNumber(int driveIndex){
            string serial_number = "";

            byte[] byPort = new byte[255];
            byte[] byHub = new byte[255];
            byte[] byDriveSerial = new byte[8];
            ushort numericSerial = 0;
            int iRet;
            try{
                iRet = GetDriveInfoAtIndex((byte) driveIndex, 
                    byPort,
                    byHub,
                    byDriveSerial,
                    ref numericSerial);
            }
            catch(Exception ex){
                throw new Exception("Error calling GetDriveInfoAtIndex: " + ex.Message);
            }

            if(iRet != 0){
                // The code is formatted in hexadecimal, so a return of 26 reads "1A".
                throw new Exception("GetDriveInfoAtIndex returns error number " + iRet.ToString("X"));
            }

            if((numericSerial & 1) == 1){
                // We have an encoder with a numeric serial number
                for(int i = 0; i < byDriveSerial.Length; ++i)
                    serial_number += (char) byDriveSerial[i];

                // Convert to a number
                try{
                    // Parsing as Int32 and printing again drops padding and leading zeros: the
                    // eight characters "  001234" become "1234". Text that is not an integer, or
                    // that falls outside the Int32 range, throws and is rewrapped below.
                    serial_number = Convert.ToInt32(serial_number).ToString();
                }
                catch(Exception ex){
                    throw new Exception("Error converting drive serial number to a number: " + ex.Message);
                }
            }
            return serial_number;
        }

        /// <summary>
        /// Sends one command to this instance's drive; buffer must hold at least buffer_bytes
        /// bytes. If the interop call throws, the exception is rewrapped with command_info[0] as
        /// the command number and with the byte count. A non-zero return goes to process_error,
        /// which always throws.
        /// </summary>
        public void encoder_command( ushort[] command_info, ushort buffer_bytes, byte[] buffer){
	        int temp;
            CMD_STATUS cmd_status = new CMD_STATUS();
            try{
                temp = Encoder_command(m_driveIndex, ref cmd_status,
			        command_info, buffer_bytes, buffer);
            }
            catch(Exception ex){
                throw new Exception(ex.Message + ": sending command " + command_info[0].ToString() + " with " + buffer_bytes.ToString() + " bytes");
            }
            if(temp != 0)
                process_error(ref cmd_status, command_info);
        }

        /// <summary>
        /// Follows the same pattern as encoder_command but goes through the native Encoder_data
        /// entry point. Its rewrapped exception names only the command number.
        /// </summary>
        public void encoder_data( ushort[] command_info, ushort buffer_bytes, byte[] buffer){
            int temp;
            CMD_STATUS cmd_status = new CMD_STATUS();
            try{
                temp = Encoder_data(m_driveIndex, ref cmd_status,
                    command_info, buffer_bytes, buffer);
            }
            catch(Exception ex){
                throw new Exception(ex.Message + ": getting encoder data with command number " + command_info[0].ToString());
            }

            if(temp != 0)
                process_error(ref cmd_status, command_info);
        }

        /// <summary>
        /// Reads the status into a new buffer of USB_STATUS_WORDS words and throws on a non-zero
        /// return. The buffer is assigned before the call, so the out parameter is set even when an
        /// exception follows.
        /// </summary>
        public void encoder_status(out ushort[] buffer){
            int temp;
            buffer = new ushort[CEncoder_hardware_constants.USB_STATUS_WORDS];
            CMD_STATUS cmd_status = new CMD_STATUS();

            try{
                temp = Encoder_status(m_driveIndex, ref cmd_status, buffer);
            }
            catch(Exception ex){
                throw new Exception(ex.Message + ": getting encoder status");
            }

            if(temp != 0){
                if(cmd_status.Win32Status != 0)
                    throw new Exception("Win32 error # " + cmd_status.Win32Status.ToString());
                if(cmd_status.UsbStatus != 0)
                    throw new Exception("USB interface error # " + cmd_status.UsbStatus.ToString());
                throw new encoder_exception("Get SurID status results in error # " + (cmd_status.SurIdStatus).ToString());
            }
        }

        /// <summary>
        /// Zeroes all three codes first. On a non-zero return it assigns only one of them, in the
        /// same Win32, USB, SurID priority as the throwing overload. If the interop call itself
        /// throws, iWin32Error is set to 31 and the buffer keeps the zeros it was allocated with.
        /// </summary>
        public void encoder_status(out ushort[] buffer, ref uint iWin32Error, ref uint iUsbError, ref uint iSurIdError){
	        int temp;
            iWin32Error = iUsbError = iSurIdError = 0;
            buffer = new ushort[CEncoder_hardware_constants.USB_STATUS_WORDS];
            CMD_STATUS cmd_status = new CMD_STATUS();

            try{
                temp = Encoder_status(m_driveIndex, ref cmd_status, buffer);
            }
            catch{
                iWin32Error = 31;
                return;
            }

            if(temp != 0){
                if(cmd_status.Win32Status != 0)
                    iWin32Error = cmd_status.Win32Status;
                else if(cmd_status.UsbStatus != 0)
                    iUsbError = cmd_status.UsbStatus;
                else
                    iSurIdError = cmd_status.SurIdStatus;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and hands it to the byte-array overload; file errors
        /// from ReadAllBytes propagate unchanged.
        /// </summary>
        public void encoder_post_image(string Filename, ushort SDRAM_box){
    	
	        // Open image file and read all data
	        byte[] bImageFile = System.IO.File.ReadAllBytes(Filename);

	        encoder_post_image(bImageFile, SDRAM_box);
        }

        /// <summary>
        /// Checks the image's parity word, then sends the image to the given SDRAM box with one
        /// POST_IMAGE_TO_SDRAM command per 0x8000-byte chunk. Word 0 of command_info holds the
        /// command, word 1 the box, word 2 the chunk index, word 3 a last-chunk flag and word 4 the
        /// chunk size 0x8000.
        /// </summary>
        public void encoder_post_image(byte[] bImageFile, ushort SDRAM_box){
            int temp = 0;
	        CMD_STATUS		cmd_status	= new CMD_STATUS();
	        ushort[]		command_info= new ushort[5];

	        // use the maximum buffer size here
	        byte[] buffer = new byte[0x8000];

            for(long i = 0; i < 5; ++i)
		        command_info[i] = 0;

	        command_info[0] = CEncoder_commands.POST_IMAGE_TO_SDRAM;
	        command_info[1] = SDRAM_box;
    	
 	        // Check parity of data
	        ushort parity = 0;
            using(System.IO.BinaryReader br = 
                new System.IO.BinaryReader(new System.IO.MemoryStream(bImageFile)))
              {
                // The sum of every little-endian 16-bit word except the last, wrapping at 65536,
                // must equal that last word. For the bytes 01 00 02 00 03 00 the loop runs 6/2-1 =
                // 2 times and sums 1 and 2 to 3, which matches the final word 3. With an odd
                // length the trailing byte is never read. An image shorter than two bytes makes
                // the final ReadUInt16 throw EndOfStreamException.
                for(long i=0; i< br.BaseStream.Length/2-1; ++i)
                {
                    parity += br.ReadUInt16();
                }
                ushort header_parity = br.ReadUInt16();
                if(parity != header_parity )
                    throw new encoder_exception("Image file has bad parity");
                br.Close();
            }

        	
	        // Write all data

            System.IO.MemoryStream imageStream = 
            new System.IO.MemoryStream(bImageFile);
            long bytesToWrite = imageStream.Length;
 	        try{
  	    	    int nRead = 0x8000;
                // Number of chunks, rounded up: a 65,552-byte image gives (65552 + 32767) / 32768
                // = 3.
                int nTotalWrites = (int) (imageStream.Length + 0x7FFF)/0x8000;

  		        command_info[4] = 0x8000;

  		        ushort i=0;
  		        // Stops after the last chunk or at the first non-zero return, which leaves
  		        // cmd_status from the failing call for the checks below.
  		        while(i < nTotalWrites && temp == 0){
	    		    // bytesToWrite counts the bytes left before this chunk. For 65,552 bytes,
	    		    // chunks 0 and 1 send 32,768 bytes each and leave 16, so chunk 2 sends 16
	    		    // bytes with word 3 set to 1. An image of exactly 0x8000 bytes goes in a
	    		    // single chunk that is already flagged as last.
	    		    if(bytesToWrite <= 0x8000){
					        nRead = (int) bytesToWrite;
					        command_info[3] = 1;
					     }
					     else
					        bytesToWrite -= 0x8000;
  		            // copy the next set of data
                    imageStream.Read(buffer, 0, nRead);

    		        // Word 4 stays 0x8000 even for a shorter last chunk; that chunk's real length
    		        // is sent as the byte-count argument.
    		        command_info[2] = i;
                    temp = Encoder_command(m_driveIndex, ref cmd_status, 
                        command_info, (ushort) nRead, buffer);

                    ++i;
		        }
            }
            catch(Exception ex){
                throw new Exception(ex.Message + ": getting encoder data with command number " + command_info[0].ToString());
            }
            imageStream.Close();

            // A non-zero return from any chunk is reported here, and a SurID status is reported as
            // an image protocol mismatch.
            if(temp != 0){
                if (cmd_status.Win32Status != 0)
                    throw new Exception("Win32 error # " + cmd_status.Win32Status.ToString());
                if (cmd_status.UsbStatus != 0)
                    throw new Exception("USB interface error # " + cmd_status.UsbStatus.ToString());
                throw new encoder_exception("Image file protocol mismatch. Code: " + (cmd_status.SurIdStatus).ToString());
            }
        }

        /// <summary>
        /// Maps a first status word to display text; any value without its own case falls to
        /// "Undefined status".
        /// </summary>
        public string return_status_string(ushort status_number){
            string status_string;

    	    switch( status_number ){
		    case CEncoder_status_first_word_value.ENCODER_STATUS_POWER_UP_INITIALIZATION:
			    status_string = "Power up initialization";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_READY_FOR_CARD_REMOVAL:
			    status_string = "Ejected card on bezel";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_READY_FOR_CARD:
			    status_string = "Ready for card";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_LOADING_CARD:
			    status_string = "Loading card";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_READY_TO_WRITE_IMAGE:
			    status_string = "Ready to write image";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_WRITING_IMAGE:
			    status_string = "Writing image";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_IMAGE_WRITE_COMPLETED:
			    status_string = "Image write completed";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_IMAGE_WRITE_FOCUS_SUSPECT:
			    status_string = "Image write completed - focus suspect";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_IMAGE_FORCED_STOP:
			    status_string = "Image forced stop";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_EJECTING_CARD:
			    status_string = "Ejecting card";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_POWER_UP_FAILED:
			    status_string = "Power up failed";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_CARD_LOAD_FAILED:
			    status_string = "Card load failed";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_FAILED_TO_WRITE_IMAGE:
			    status_string = "Failed to write image";
			    break;
		    case CEncoder_status_first_word_value.ENCODER_STATUS_FAILED_TO_EJECT_CARD:
			    status_string = "Failed to eject card";
			    break;
		        default:
	    		    status_string = "Undefined status";
	    		    break;
    	    }

    	    return status_string;
        }

        string command_description(ushort[] command_info){
            return command_info[0].ToString();
        }

        private string error_description(ref CMD_STATUS command_status){
            return command_status.SurIdStatus.ToString();
        }

        /// <summary>
        /// Adds one entry per drive the library reports, in index order, so no drives gives an
        /// empty list. A drive whose flags have bit 0 set is listed with its numeric serial and
        /// true; any other drive is listed as "0" with false. isAttached therefore records the kind
        /// of serial, not a separate connection test. The three buffers are reused for every drive.
        /// </summary>
        public void checkDrivesOnLine(out List<drivesAttachedInfo> drivesOnLineStatus){
            drivesOnLineStatus = new List<drivesAttachedInfo>();

            // get number of drives
            byte byNumberOfDrives = new byte();
            CMD_STATUS cmdStatus = new CMD_STATUS();
            // Find out how many encoders attached to the system
            int iRet = GetNumberOfDrives(ref cmdStatus, ref byNumberOfDrives);
            if(iRet != 0)
                throw new Exception("Error calling GetNumberOfDrives");

            byte[] byPort = new byte[255];
            byte[] byHub = new byte[255];
            byte[] byDriveSerial = new byte[8];
            ushort numericSerial = 0;
            for(byte iDrives = 0; iDrives < byNumberOfDrives; ++iDrives){
                var serial_number = "";
                try{
                    iRet = GetDriveInfoAtIndex(iDrives, 
                        byPort,
                        byHub,
                        byDriveSerial,
                        ref numericSerial);
                }
                catch(Exception ex){
                    throw new Exception("Error calling GetDriveInfoAtIndex: " + ex.Message);
                }
                if(iRet != 0){
                    throw new Exception("GetDriveInfoAtIndex returns error number " + iRet.ToString("X"));
                }
                if((numericSerial & 1) == 1){
                    // We have an encoder with a numeric serial number
                    for(int i = 0; i < byDriveSerial.Length; ++i)
                        serial_number += (char) byDriveSerial[i];
                    // convert serial number to integer and back to remove leading white space
                    // while leaving original value unchanged in case of an error
                    try{
                        serial_number = Convert.ToInt32(serial_number).ToString();
                    }
                    catch(Exception ex){
                        throw new Exception("Error converting drive serial number to a number: " + ex.Message);
                    }
                    drivesOnLineStatus.Add(new drivesAttachedInfo(serial_number, true));
                }
                else
                    // We have an encoder with a different serial number
                    drivesOnLineStatus.Add(new drivesAttachedInfo("0", false));
            }
        }

        /// <summary>
        /// Plain stored value; nothing in this class reads or assigns it apart from these
        /// accessors.
        /// </summary>
        public string serial_number{
            get { return m_serial_number; }
            set { m_serial_number = value; }
        }

        /// <summary>
        /// Sends an inquiry to the drive and checks only that it succeeded; the filled INQUIRY_DATA
        /// is dropped when the method returns. Errors are ordered Win32, then USB, then SurID, as
        /// in process_error.
        /// </summary>
        private void encoder_processor_information(){
            CMD_STATUS cmd_status = new CMD_STATUS();
            INQUIRY_DATA inquiry_data = new INQUIRY_DATA();

            int temp;
            try{
                 temp = Inquiry(m_driveIndex, ref cmd_status, ref inquiry_data);
            }
            catch(Exception ex){
                throw new Exception("Cannot query SurID Encoder: " + ex.Message);
            }

            if(temp != 0){
                if(cmd_status.Win32Status != 0)
                    throw new Exception("Win32 error # " + cmd_status.Win32Status.ToString());
                if(cmd_status.UsbStatus != 0)
                    throw new Exception("USB interface error # " + cmd_status.UsbStatus.ToString());
                throw new encoder_exception("Get SurID status results in error # " + (cmd_status.SurIdStatus).ToString());
            }
        }
        /// <summary>
        /// Called after a non-zero native return and never returns normally. It throws a plain
        /// Exception for a Win32 code and then for a USB code, checked in that order. Otherwise it
        /// throws encoder_exception carrying SurIdStatus, even when that status is zero.
        /// </summary>
        private void process_error(
	        ref CMD_STATUS command_status,
	        ushort[] command_info){

	        if(command_status.Win32Status != 0)
		        throw new Exception("Win32 error # " + command_status.Win32Status.ToString());
	        if(command_status.UsbStatus != 0)
                throw new Exception("USB interface error # " + command_status.UsbStatus.ToString());
            throw new encoder_exception("SurID encoder command results in error # " + (command_status.SurIdStatus).ToString());
        }
    }
}
