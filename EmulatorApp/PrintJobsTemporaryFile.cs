/* 
CopyPrinter

The class is for storing a print job in a temporary file

*/

using System;
using System.IO;
using System.Net.Sockets;

namespace EmulatorApp
{
	public class PrintJobFileInfo : IDisposable
	{
		private byte[] m_data;
		private String m_fileName;
		private int m_number;
		private int m_length;
		private bool is_disposed = false;  

        public PrintJobFileInfo(String genericName, int number)
		{
			m_number = number;
			// Relative name, resolved against the current directory; for example "job" and 3 give
			// "job3.prn".
			m_fileName = genericName + number.ToString() + ".prn";
		}

		public byte[] Data
		{
			get{return m_data;}
			set{m_data = value;}
		}

		public String FileName
		{
			get{return m_fileName;}
		}

		public int Length
		{
			// Read and Write never update Length.
			set{m_length=value;}
			get{return m_length;}
		}
		
		public void Write()
		{
			// FileMode.Create overwrites an earlier job file with the same name.
			FileStream fs = new FileStream(m_fileName,FileMode.Create 
						,FileAccess.Write);
			BinaryWriter sw = new BinaryWriter(fs);
			// Data must be set first, because BinaryWriter throws on a null array.
			sw.Write(m_data);
			sw.Close();
		}

		public void  Read()
		{
			FileStream fs = new FileStream(m_fileName,FileMode.Open 
						,FileAccess.Read);
			BinaryReader sr = new BinaryReader(fs);
			// Replaces Data with the whole file contents.
			m_data=sr.ReadBytes((int)sr.BaseStream.Length);
			sr.Close();
		}

		//destructor
    		~PrintJobFileInfo()
		{
			Dispose(false);
		}
    
    		// Implement IDisposable

    		protected virtual void Dispose(bool disposing)
    		{
        		// Makes repeated Dispose calls do nothing.
        		if (!this.is_disposed)
        		{
            		// If disposing equals true, dispose all managed 
            		// and unmanaged resources
            		if (disposing)
	    			{
              			// Dispose managed resources
              			DisposeManagedObjects();
            		}

            		// Call the appropriate methods to clean up         
            		// unmanaged resources here.
	    			DisposeUnmanagedObjects();

            		// Disposing has been done.
            		this.is_disposed = true;
        		}
    		}

    		public void Dispose()
    		{
        		Dispose(true);
        		GC.SuppressFinalize(this);
    		}
    
    		private void DisposeUnmanagedObjects()
    		{
    		}
    
    		private void DisposeManagedObjects()
    		{
				if (m_data!=null)
				{
					m_data=null;
				}
    		}
	}//--class ---
}//--namespace ---
