/*
 * Declares the stdcall entry points of SurID_encoder.dll and the structures they fill, for
 * CSurID_USB_interface to build on. They are protected, so only derived classes can call them.
 * Callers treat each int return as success only when it is zero; where a function takes a
 * CMD_STATUS, the reason for a failure is left there. encoder_exception marks errors the encoder
 * itself reports, as opposed to Win32 or USB failures.
 */
using System;
using System.Runtime.InteropServices;

namespace SurID_USB_interface{
    /// <summary>
    /// Carries only a message; it is thrown for SurID status errors and for an image with bad
    /// parity.
    /// </summary>
    public class encoder_exception : System.ApplicationException{
        public encoder_exception(string message) : base(message)
        { }
    };

    public class CSurID_USB_interface_base{
	
        [DllImport("SurID_encoder.dll", CallingConvention=CallingConvention.StdCall)]
        protected static extern int Inquiry( 
	        byte DriveIndex,		
	        ref CMD_STATUS cmd_status,
		    ref INQUIRY_DATA inquiry_data
	        );
	
        [DllImport("SurID_encoder.dll", CallingConvention=CallingConvention.StdCall)]
        protected static extern int GetNumberOfDrives(
	        ref CMD_STATUS cmd_status,
	        ref byte NumberOfDrives
	        );	

        /// <summary>
        /// The three arrays are passed as pointers with no lengths, so the caller's allocations
        /// (255, 255 and 8 bytes in CSurID_USB_interface) limit what the library may write. Callers
        /// test bit 0 of Flags to decide whether the serial is numeric.
        /// </summary>
        [DllImport("SurID_encoder.dll", CallingConvention=CallingConvention.StdCall)]
        protected static extern int GetDriveInfoAtIndex(
	        byte DriveIndex,
	        [MarshalAs(UnmanagedType.LPArray)] byte[] Port,
	        [MarshalAs(UnmanagedType.LPArray)] byte[] Hub,
            [MarshalAs(UnmanagedType.LPArray)] byte[] DriveSerial,
            ref ushort Flags		     
	        );

        [DllImport("SurID_encoder.dll", CallingConvention=CallingConvention.StdCall)]
	    protected static extern int Encoder_command(
	        byte DriveIndex,		
	        ref CMD_STATUS cmd_status,
		    [MarshalAs(UnmanagedType.LPArray)] ushort[] CmdArray, 
	        ushort DataBytes,
            [MarshalAs(UnmanagedType.LPArray)] byte[] DataBuffer
	        );
	
        [DllImport("SurID_encoder.dll", CallingConvention=CallingConvention.StdCall)]
        protected static extern int Encoder_data( byte DriveIndex,		
		        ref CMD_STATUS cmd_status,
                [MarshalAs(UnmanagedType.LPArray)] ushort[] CmdArray,
		        ushort DataBytes, 
                [MarshalAs(UnmanagedType.LPArray)] byte[] DataBuffer);

        /// <summary>
        /// Status receives the status words; callers allocate USB_STATUS_WORDS of them.
        /// </summary>
        [DllImport("SurID_encoder.dll", CallingConvention=CallingConvention.StdCall)]
        protected static extern int Encoder_status(
	        byte DriveIndex,		
	        ref CMD_STATUS cmd_status,
            [MarshalAs(UnmanagedType.LPArray)] ushort[] Status);


        /// <summary>
        /// Laid out sequentially as nine 32-bit values, 36 bytes in all: the three codes callers
        /// check in Win32, USB, SurID order, then six reserved words held inline.
        /// </summary>
        protected struct CMD_STATUS{
	      public uint Win32Status;
	      public uint UsbStatus;
	      public uint SurIdStatus; 
          [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public uint[] Reserved;
        };

        /// <summary>
        /// Byte fields and fixed-length arrays in this order give a 136-byte layout with no
        /// padding, which the Inquiry call fills in place.
        /// </summary>
        protected struct INQUIRY_DATA{
            public byte DeviceType;
            public byte Modifier;
            public byte Versions;
            public byte ResponseDataFormat;
            public byte AdditionalLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] Reserved;
            public byte Flags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] VendorId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] ProductId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] ProductRevisionLevel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public byte[] RomNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] SelvomexSerialNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] DriveSerialNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] VendorSpecific;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] Reserved1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] CustIdPrjNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] DriveType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] RomDate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] RomTime;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public byte[] Reserved3;
        };
    }
}
