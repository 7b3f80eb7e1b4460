/*
 * Declares a disposable queue of printer cards, with working and waiting counts and thread start
 * and stop calls.
 */
using System;
using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.PrinterEmulators
{
	internal interface ICardQueuePrivate : IDisposable
	{
		int NumberWorking { get; }
		int NumberWaiting { get; }

		void AddCard(IParallelPrinterCardPublic card);
		void ThreadStartHandler();
		void ThreadStop();
		void Start();
	}
}
