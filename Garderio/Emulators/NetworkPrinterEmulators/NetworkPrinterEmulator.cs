/*
 * Network emulators for several printer models, each pairing a C102 print server emulator with a
 * model-specific printer engine on top of CNetworkPrinterBase. Every constructor hands its
 * arguments to the base constructor, then assigns the print server, then the engine, and only then
 * calls HookPrinterToServer, so the hook runs with both already assigned. The wrapper picks one of
 * these classes by model type and passes it the address found by NetworkCommunicationParameters,
 * so the four-argument constructors are the ones it reaches.
 */
using System;
using Garderio.Emulators.PrinterEmulators;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	/// <summary>
	/// Has no members or state, and none of the model emulators in this file derive from it.
	/// </summary>
	public class NetworkPrinterEmulator
	{
		public NetworkPrinterEmulator()
		{
		}
	}

	#region CNetworkDTC1000Me
	/// <summary>
	/// DTC1000Me emulator; it differs from the other model classes here only in the engine type it
	/// creates.
	/// </summary>
	internal class CNetworkDTC1000Me : CNetworkPrinterBase, IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic
	{
		#region Constructors

		/// <summary>
		/// The print server is built from the instance config and the address, while the engine
		/// gets the info source and printer number, so both sides of the emulator describe the same
		/// printer instance.
		/// </summary>
		public CNetworkDTC1000Me(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
			: base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
		{
			NetworkPrinterTrace.TraceInfo("NetworkDTC1000Me: Creating C102 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo, ipAddress);
			NetworkPrinterTrace.TraceInfo("NetworkDTC1000Me: Creating Parallel DTC1000Me Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new DTC1000MePrinterEngine(printerInfoSource, printerNumber);
			
			// Called after both assignments, so the hook works with the server and engine just
			// created rather than unset properties.
			HookPrinterToServer();
		}


		#endregion


		#region Printer Commands




		#endregion



		#region IDisposable Members

		/// <summary>
		/// Adds no clean-up of its own and defers entirely to the base class.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		#endregion
	}
	#endregion


	#region CNetworkC50


	/// <summary>
	/// Same construction order as the DTC1000Me emulator, with a C50 engine behind the C102 print
	/// server.
	/// </summary>
	internal class CNetworkC50 : CNetworkPrinterBase, IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic
	{
		#region Constructors

		public CNetworkC50(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
			: base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
		{
			NetworkPrinterTrace.TraceInfo("NetworkC50: Creating C102 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo, ipAddress);
			NetworkPrinterTrace.TraceInfo("NetworkC50: Creating Parallel C50 Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new C50PrinterEngine(printerInfoSource, printerNumber);

			// Runs last for the same reason as in the other models: server and engine must both be
			// set first.
			HookPrinterToServer();
		}


		#endregion


		#region Printer Commands




		#endregion



		#region IDisposable Members

		public override void Dispose()
		{
			base.Dispose();
		}

		#endregion
	}
	#endregion


	#region CNetworkDTC1250e

	/// <summary>
	/// DTC1250e emulator; jobs arrive through the same C102 print server type whatever the model.
	/// </summary>
	internal class CNetworkDTC1250e : CNetworkPrinterBase, IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic
	{
		#region Constructors

		public CNetworkDTC1250e(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
			: base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
		{
			NetworkPrinterTrace.TraceInfo("NetworkDTC1250e: Creating C102 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo, ipAddress);
			NetworkPrinterTrace.TraceInfo("NetworkDTC1250e: Creating Parallel DTC1250e Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new DTC1250ePrinterEngine(printerInfoSource, printerNumber);

			HookPrinterToServer();
		}


		#endregion


		#region Printer Commands




		#endregion



		#region IDisposable Members

		public override void Dispose()
		{
			base.Dispose();
		}

		#endregion
	}
	#endregion


	#region CNetworkDTC4250e

	/// <summary>
	/// DTC4250e emulator, built in the same order: base, print server, engine, hook.
	/// </summary>
	internal class CNetworkDTC4250e : CNetworkPrinterBase, IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic
	{
		#region Constructors

		public CNetworkDTC4250e(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
			: base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
		{
			NetworkPrinterTrace.TraceInfo("NetworkDTC4250e: Creating C102 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo, ipAddress);
			NetworkPrinterTrace.TraceInfo("NetworkDTC4250e: Creating Parallel DTC4250e Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new DTC4250ePrinterEngine(printerInfoSource, printerNumber);

			HookPrinterToServer();
		}


		#endregion


		#region Printer Commands




		#endregion



		#region IDisposable Members

		public override void Dispose()
		{
			base.Dispose();
		}

		#endregion
	}
	#endregion


	#region CNetworkDTC4500e

	/// <summary>
	/// DTC4500e emulator; its server is the same C102 type the other models use, with a DTC4500e
	/// engine behind it.
	/// </summary>
	internal class CNetworkDTC4500e : CNetworkPrinterBase, IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPrivate, IGarderioNetworkPrinterEmulatorPublic
	{
		#region Constructors

		public CNetworkDTC4500e(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
			: base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
		{
			NetworkPrinterTrace.TraceInfo("NetworkDTC4500: Creating DTC4500 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo, ipAddress);
			NetworkPrinterTrace.TraceInfo("NetworkDTC4500: Creating Parallel FCP2020 Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new DTC4500ePrinterEngine(printerInfoSource, printerNumber);

			HookPrinterToServer();
		}


		#endregion


		#region Printer Commands




		#endregion



		#region IDisposable Members

		public override void Dispose()
		{
			base.Dispose();
		}

		#endregion
	}
	#endregion


	#region CNetworkHDP8500

	/// <summary>
	/// The only class here with two constructors; the wrapper's model switch calls the one that
	/// takes an address.
	/// </summary>
	internal class CNetworkHDP8500 : CNetworkPrinterBase, IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPublic, IGarderioNetworkPrinterEmulatorPrivate
	{
		#region Constructors

		/// <summary>
		/// Address-free variant: neither the base nor the C102 print server receives an address
		/// from the caller.
		/// </summary>
		public CNetworkHDP8500(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber)
			: base(printerInstanceInfo, printerInfoSource, printerNumber)
		{
			NetworkPrinterTrace.TraceInfo("NetworkHDP8500: Creating HDP8500 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo);
			NetworkPrinterTrace.TraceInfo("NetworkHDP8500: Creating Parallel HDP8500 Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new Garderio.Emulators.PrinterEmulators.HDP8500PrinterEngine(printerInfoSource, printerNumber);

			HookPrinterToServer();
		}

		/// <summary>
		/// Variant the wrapper uses, passing on the address it determined before selecting the
		/// model.
		/// </summary>
		public CNetworkHDP8500(Garderio.Emulators.PrinterInstanceConfiguration.PrinterInstanceConfig printerInstanceInfo, IPrinterInfoSourcePublic printerInfoSource, int printerNumber, string ipAddress)
			: base(printerInstanceInfo, printerInfoSource, printerNumber, ipAddress)
		{
			NetworkPrinterTrace.TraceInfo("NetworkHDP8500: Creating HDP8500 Print Server Emulator Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrintServer = new Garderio.Emulators.PrintServerEmulators.C102PrintServer(printerInstanceInfo, ipAddress);
			NetworkPrinterTrace.TraceInfo("NetworkHDP8500: Creating Parallel HDP8500 Object");
			((IGarderioNetworkPrinterEmulatorPrivate)this).PrinterEngine = new Garderio.Emulators.PrinterEmulators.HDP8500PrinterEngine(printerInfoSource, printerNumber);


			HookPrinterToServer();
		}

		#endregion


		#region Printer Commands




		#endregion



		#region IDisposable Members

		/// <summary>
		/// Leaves all clean-up to the base class.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		#endregion
	}

	#endregion
}
