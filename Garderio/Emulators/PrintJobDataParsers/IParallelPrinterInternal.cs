using System;

namespace Garderio.Emulators.PrintJobDataParsers
{
	// The Internal interfaces join the Private and Public halves of pages, cards and documents.
	internal interface IParallelPrinterPageInternal : IParallelPrinterPagePrivate, IParallelPrinterPagePublic {}
	internal interface IParallelPrinterCardInternal : IParallelPrinterCardPrivate, IParallelPrinterCardPublic {}
	internal interface IParallelPrinterDocumentInternal : IParallelPrinterDocumentPrivate, IParallelPrinterDocumentPublic {}
}
