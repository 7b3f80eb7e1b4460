using System;

namespace Garderio.Emulators.PrinterEmulators
{
	// The Internal interfaces join the Private and Public halves of each printer engine part.
	public interface IPageQueuePublic {}

	internal interface IPrinterEmulatorInternal : IPrinterEmulatorPrivate, IPrinterEmulatorPublic {}
	internal interface IDataProcessorInternal : IDataProcessorPrivate, IDataProcessorPublic {}
	internal interface IPrinterInfoSourceInternal : IPrinterInfoSourcePrivate, IPrinterInfoSourcePublic {}
	internal interface IPageQueueInternal : IPageQueuePrivate, IPageQueuePublic {}
	internal interface ICardQueueInternal : ICardQueuePrivate {}
}
