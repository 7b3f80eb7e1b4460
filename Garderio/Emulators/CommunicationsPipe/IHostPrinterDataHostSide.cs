namespace Garderio.Emulators.CommunicationsPipe
{
	//===================================================================================================================
	// IHostPrinterDataHostSide
	//-------------------------------------------------------------------------------------------------------------------
	 public interface IHostPrinterDataHostSide
	 {
		 //===============================================================================================================
		 // Receive from the Printer Side
		 //---------------------------------------------------------------------------------------------------------------
		 void DataBufferFromPrinterEventHandler(object sender, ParallelDataBufferFromPrinterEventArgs dataBufferFromPrinterArgs);
		 
		 //===============================================================================================================
		 // Send back to the Printer Side
		 //---------------------------------------------------------------------------------------------------------------
		 event ParallelDataBufferToPrinterEventHandler DataBufferToPrinter;
	 }
}
