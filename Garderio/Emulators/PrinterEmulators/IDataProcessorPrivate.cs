/*
 * Declares how a printer data processor is controlled: it holds a settable thread and is started
 * with one and stopped, takes raw byte buffers, handles buffer-to-printer events and raises
 * page-canceled events.
 */
using System.Threading;
using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// How all printer threads are controlled.
	/// </summary>
	internal interface IDataProcessorPrivate
	{
		Thread Thread { get; set; }

		void ThreadStartHandler();
		void Start(Thread thread);
		void Stop();
		void ProcessBuffer(byte[] buffer);

		void DataBufferToPrinterEventHandler(object sender, ParallelDataBufferToPrinterEventArgs dataBufferToPrinterArgs);

		event PrinterPageCanceledEventHandler PageCanceled;
		void FirePageCanceled(PrinterPageCanceledEventArgs evPageCancelled);
	}
}
