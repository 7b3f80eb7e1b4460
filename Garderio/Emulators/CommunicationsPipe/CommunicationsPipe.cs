/*
 * Defines bit flags for parallel interface state, and an empty CommunicationsPipe class that has
 * only a default constructor. Each flag is a distinct bit of a ushort, so states combine with
 * bitwise OR: Online | Busy is 0x0003, and a mask or HasFlag tests a single one.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	using System;
	
	[Flags]
	public enum ParallelInterfaceStateFlags : ushort
	{
	    Online		      = 0x0001,              
	    Busy		      = 0x0002,	             
	    ReverseIdle       = 0x0004,              
	    ReverseTransfer   = 0x0008,              
	    OutOfPaper        = 0x0010,              
	    PrinterError      = 0x0020
	}
	
	//===============================================================================================
	// CommunicationsPipe class implementation
	//-----------------------------------------------------------------------------------------------
	public class CommunicationsPipe
	{
        //===========================================================================================
        // Public Constructors
        //-------------------------------------------------------------------------------------------
        public CommunicationsPipe()
        {
        }
	}
}
