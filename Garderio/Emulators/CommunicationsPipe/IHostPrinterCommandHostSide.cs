namespace Garderio.Emulators.CommunicationsPipe
{
	//===================================================================================================================
	// IHostPrinterCommandHostSide
	//-------------------------------------------------------------------------------------------------------------------
	 public interface IHostPrinterCommandHostSide
	 {
		 //===============================================================================================================
		 // Receive from the Printer Side
		 //---------------------------------------------------------------------------------------------------------------
		 void CommandBufferFromPrinterEventHandler(object sender, CommandBufferFromPrinterEventArgs commandBufferFromPrinterArgs);
		 
		 //===============================================================================================================
		 // Send back to the Printer Side
		 //---------------------------------------------------------------------------------------------------------------
		 event CommandBufferToPrinterEventHandler CommandBufferToPrinter;
	 }
}
