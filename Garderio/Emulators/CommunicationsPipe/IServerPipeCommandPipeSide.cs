namespace Garderio.Emulators.CommunicationsPipe
{
	//===============================================================================================================
	// IServerPipeCommandPipeSide (Command Pipe)
	//---------------------------------------------------------------------------------------------------------------
	 public interface IServerPipeCommandPipeSide
	 {
		 //===========================================================================================================
		 // Receive From the Server Pipe Command side
		 //-----------------------------------------------------------------------------------------------------------
		 void CommandBufferFromPrintServerEventHandler(object sender, CommandBufferFromPrintServerEventArgs commandBufferFromPrintServerArgs);
		 
		 //===========================================================================================================
		 // Send back to the the Server Pipe Command side
		 //-----------------------------------------------------------------------------------------------------------
		 event CommandBufferToPrintServerEventHandler CommandBufferToPrintServer;
	 }
}
