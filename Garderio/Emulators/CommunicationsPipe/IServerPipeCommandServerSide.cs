namespace Garderio.Emulators.CommunicationsPipe
{
	//===============================================================================================================
	// IServerPipeCommandServerSide (Command Pip)
	//---------------------------------------------------------------------------------------------------------------
	 public interface IServerPipeCommandServerSide
	 {
		 //===========================================================================================================
		 // Receive From the Server Pipe Command side
		 //-----------------------------------------------------------------------------------------------------------
		 void CommandBufferToPrintServerEventHandler(object sender, CommandBufferToPrintServerEventArgs commandBufferToPrintServerArgs);
		 
		 //===========================================================================================================
		 // Send back to the the Server Pipe Command side
		 //-----------------------------------------------------------------------------------------------------------
		 event CommandBufferFromPrintServerEventHandler CommandBufferFromPrintServer;
	 }
}
