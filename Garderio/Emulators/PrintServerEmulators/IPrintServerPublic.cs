/*
 * Public face of the print server. It combines the pipe's server-side interfaces with settings,
 * the communication pipe, thread control and the job-complete event.
 */
using System;
using System.Threading;

using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// Summary description for IPrintServerPublic.
	/// </summary>
	public interface IPrintServerPublic :	IDisposable, 
											Garderio.Emulators.CommunicationsPipe.IServerPipe_ServerSide,
											Garderio.Emulators.CommunicationsPipe.IServerPipeDataServerSide,
											Garderio.Emulators.CommunicationsPipe.IServerPipeCommandServerSide 
	{
		bool SupportRaw
		{
			get;
			set;
		}
		int JobDataTimeout
		{
			get;
			set;
		}

		ICommunicationPipePublic CommunicationPipe
		{
			get;
			set;
		}
		String ThreadName
		{
			get;
			set;
		}
		
		void ThreadStartHandler();
		void Start(Thread thread);
		void Stop();
		/// <summary>
		/// Raised once per job, after the session's data path has closed.
		/// </summary>
		event PrintServerJobCompleteEventHandler			PrintServerJobComplete;
	}
}
