using System;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	// Joins the Private and Public halves of the network printer emulator.
	internal interface IGarderioNetworkPrinterEmulatorInternal : IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic {}
}
