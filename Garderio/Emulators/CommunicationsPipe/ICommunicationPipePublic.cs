/*
 * Gathers into one contract the print-server and printer side interfaces, disposal, a name string,
 * the command pipe signal and the Start, Stop and ThreadStartHandler calls. Each side interface
 * pairs an inbound handler method with an outbound event, so one object both receives buffers
 * through methods and publishes them through events.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	using System;
	
	public interface ICommunicationPipePublic : IDisposable,
												IServerPipe_PipeSide,				//IM { 
											    IServerPipeDataPipeSide,			//IM {
											    IServerPipeCommandPipeSide,			//IM {
											    IHostPrinter_HostSide,				//IM { 
											    IHostPrinterCommandHostSide,		//IM {
			                                    IHostPrinterDataHostSide			//IM {
		{
			//=========================================================================================
			// Important Pass-Thru Data
			//-----------------------------------------------------------------------------------------
			string	ThreadName
			{
				get;
				set;
			}
			
			//=========================================================================================
			// Is the message-able
			//-----------------------------------------------------------------------------------------
			System.Threading.AutoResetEvent CommandPipeAvailableSignal
			{
				get;
				set;
			}
			
			void Start(System.Threading.Thread thread);
			
			void Stop();
			
			void ThreadStartHandler();
		}
}
