namespace Garderio.Emulators.CommunicationsPipe
{
	//===============================================================================================================
	// IServerPipeDataPipeSide (Data Pipe)
	//---------------------------------------------------------------------------------------------------------------
	 public interface IServerPipeDataPipeSide
	 {
		 //===========================================================================================================
		 // Receive From the Server Pipe Data side
		 //-----------------------------------------------------------------------------------------------------------
		 void DataBufferFromPrintServerEventHandler(object sender, DataBufferFromPrintServerEventArgs dataBufferFromPrintServerArgs);
		 
		 //===========================================================================================================
		 // Send back to the the Server Pipe Data side
		 //-----------------------------------------------------------------------------------------------------------
		 event DataBufferToPrintServerEventHandler DataBufferToPrintServer;
	 }
}
