namespace Garderio.Emulators.CommunicationsPipe
{
	// Markers for the sides of the pipe: print server, pipe, host and printer.
	public interface IServerPipe_ServerSide {}
	public interface IServerPipeDataServerSide {}
	public interface IServerPipe_PipeSide {}
	public interface IHostPrinter_HostSide {}
	public interface IHostPrinter_PrinterSide {}

	internal interface ICommunicationPipeInternal : ICommunicationPipePublic {}
}
