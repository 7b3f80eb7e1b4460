/*
 * Internal contract for the command connection manager: its listener, client, endpoint, thread and
 * signals. It also carries a KeepGoing flag, the data connection manager it works with, and Start,
 * Stop and ThreadStartHandler for running its thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
    internal interface ICommandConnectionManagerPrivate : IDisposable
	{
		Thread Thread
		{
			get;
			set;
		}
		AutoResetEvent ConnectionCompleteSignal
		{
			get;
			set;
		}
		AutoResetEvent ThreadDoneSignal
		{
			get;
			set;
		}
		TcpClient TcpClient
		{
			get;set;
		}
		TcpListener TcpListener
		{
			get;set;
		}
		IPEndPoint EndPoint
		{
			get;
			set;
		}
		IPAddress IPAddress
		{
			get;
			set;
		}
		int PortNumber
		{
			get;
			set;
		}
		int ConnectionsSeen
		{
			get;set;
		}
		IPrintServerInternal PrintServerInternal
		{
			get;
			set;
		}
		bool KeepGoing
		{
			get;set;
		}
		IDataConnectionManagerInternal DataConnectionManager
		{
			get; set;
		}
		void ThreadStartHandler();
		void Start(Thread thread);
		void Stop();
	}
}
