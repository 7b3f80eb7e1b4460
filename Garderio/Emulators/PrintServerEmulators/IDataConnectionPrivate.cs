/*
 * Internal contract for one data connection: session id, links to its command connection, session
 * and print server, and thread control. It also exposes its connect, disconnect and
 * received-packet events and the handler that takes pipe buffers.
 */
using System;
using System.Threading;

namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// IDataConnectionPrivate interface
	/// </summary>
	internal interface IDataConnectionPrivate : IDisposable
	{
		System.UInt16 SessionId
		{
			get;
		}
		Thread ThreadObject
		{
			get;
			set;
		}
		String ThreadName
		{
			get;
			set;
		}
		String EndPointName
		{
			get;
			set;
		}
		byte[] LastNibbleExchangeResponse
		{
			get;
			set;
		}
		ICommandConnectionInternal CommandConnection
		{
			get;
			set;
		}
		IPrintServerSessionPrivate Session
		{
			get;
			set;
		}
		IPrintServerPrivate PrintServer
		{
			get;
			set;
		}

		void SendDataPathBuffer(byte[] theBuffer);
		void ThreadStartHandler();
		void Start(Thread thread);
		void Stop();
		void Disconnect();
		void KeepAlivesStarted();
		void KeepAlivesStopped();
		event DataPathConnectedEventHandler Connected;
		event DataPathDisconnectedEventHandler Disconnected;
		/// <summary>
		/// CSessionQueue forwards this event to the pipe's DataBufferFromPrintServerEventHandler
		/// while the session is active.
		/// </summary>
		event Garderio.Emulators.CommunicationsPipe.DataBufferFromPrintServerEventHandler PacketRxd;
		/// <summary>
		/// CSessionQueue hooks this to the pipe's DataBufferToPrintServer while the session is
		/// active and removes it when the data path disconnects.
		/// </summary>
		void DataPacketToPrintServerEventHandler(object sender, Garderio.Emulators.CommunicationsPipe.DataBufferToPrintServerEventArgs dataBufferToPrintServerArgs);
	}
}
