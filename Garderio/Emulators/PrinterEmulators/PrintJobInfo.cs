using System;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// This class was created for migration purposes. This class encapsulated the notion of a job;
	/// it includes data such as job status and job owner.
	/// This class is being provided here in support of legacy code that uses the ISDK. A developer
	/// of an app using the interface should implement notion of ownership without the ISDK.
	/// </summary>
	public class PrintJobInfo 
	{
		// Status for job from printer.
		public enum JobStatus : int
		{
			Unknown = 0,
			New = 1,
			Queued = 2,
			Blocked = 3,
			Held = 4,
			Printing = 5,
			Printed = 6,
			Cancelled = 7,
			Deleted = 8,
			Error = 9,
			Pending = 10
		} // enum

		// Different status for job for use in UI. 
		public enum JobStatusDisplayType : int
		{
			Unknown = 0,
			New = 1,
			/// <summary>
			/// Value 2 matches JobStatus.Queued, and every display value uses its JobStatus number,
			/// so keep the two enums numbered alike.
			/// </summary>
			Waiting_for_Printer = 2,
			Blocked = 3,
			Held = 4,
			Printing = 5,
			Printed = 6,
			Cancelled = 7,
			Deleted = 8,
			Error = 9,
			Pending = 10
		} // enum 
	
		// Status for job internally by job queue.
		public enum ProcessingStatus : int
		{
			Unknown = 0,
			New = 1,
			Preprocessing = 2,
			ReadyToPrint = 3,
			PrintProcessing = 4,
			PrintingComplete = 5,
 			PostProcessing = 6,
			Completed = 7,
			Waiting = 8,
			/// <summary>
			/// Numbering differs from JobStatus (Pending is 10 there), so these values cannot be
			/// converted by number.
			/// </summary>
			Pending = 9,
		} // enum
	
		// The data for the job
		private byte [] m_printData;
		// If data is compressed.
		private bool m_printDataIsCompressed;
		// Uncompressed form of data.
		private byte [] m_rawPrintData;
		// Date/time stamp.
		private System.DateTime m_createDateTime;
			
		/// <summary>
		/// CreateDateTime stays DateTime.MinValue and the arrays stay null until assigned.
		/// </summary>
		public PrintJobInfo	()
		{
		}

		public byte[] PrintData
		{
			get
			{
				return m_printData;
			}
			set
			{
				// PrintDataIsCompressed and RawPrintData stay as they were; code outside this
				// assembly cannot update them.
				m_printData = value;
			}
		}
  
		public bool PrintDataIsCompressed
		{
			get
			{
				return m_printDataIsCompressed;
			}
			internal set
			{
				m_printDataIsCompressed = value;
			}
		}

		public byte[] RawPrintData
		{
			get
			{
				return m_rawPrintData;
			}
			internal set
			{
				m_rawPrintData = value;
			}
		}

		public System.DateTime CreateDateTime
		{
			get
			{
				return m_createDateTime;
			}
			internal set
			{
				m_createDateTime = value;
			}
		}
	}
}
