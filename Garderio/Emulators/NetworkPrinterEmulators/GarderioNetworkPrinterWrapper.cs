using System;
using System.Diagnostics;

using Garderio.Emulators.CommunicationsPipe;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
	public sealed class GarderioNetworkPrinterWrapper
		: IGarderioNetworkPrinterEmulatorInternal, IGarderioNetworkPrinterEmulatorPublic, IGarderioNetworkPrinterEmulatorPrivate
	{

		#region Constuctors

		/// <summary>
		/// This constructor sets up up the Network Printer Emulator
		/// </summary>
		/// <param name="printerInstanceConfig">Parameters used to set up this printer instance</param>
		/// <param name="printerNumber">Numeric ID of this emulator to differentiate it from other instances of the emulators</param>
		/// <param name="printerMutualConfig">Parameters used to set up this printer that don't need to be unique per instance</param>
		public GarderioNetworkPrinterWrapper(PrinterInstanceConfig printerInstanceConfig, int printerNumber, EmulatorModelType model, PrinterMutualConfig printerMutualConfig)
		{
			m_printerMutualConfig = printerMutualConfig;
			ConstructorCommon(printerInstanceConfig, printerNumber, model);
		}

		/// <summary>
		/// This constructor sets up up the Network Printer Emulator
		/// </summary>
		/// <param name="printerInstanceConfig">Parameters used to set up this printer instance</param>
		/// <param name="printerNumber">Numeric ID of this emulator to differentiate it from other instances of the emulators</param>
		/// <param name="printerMutualConfig">Parameters used to set up this printer that don't need to be unique per instance</param>
		public GarderioNetworkPrinterWrapper(PrinterInstanceConfig printerInstanceConfig, int printerNumber, PrinterMutualConfig printerMutualConfig)
		{
			m_printerMutualConfig = printerMutualConfig;
			ConstructorCommon(printerInstanceConfig, printerNumber, printerMutualConfig.Model);
		}

		/// <summary>
		/// This constructor sets up up the Network Printer Emulator
		/// </summary>
		/// <param name="printerInstanceInfo">Parameters used to set up this printer instance</param>
		/// <param name="printerNumber">Numeric ID of this emulator to differentiate it from other instances of the emulators</param>
		public GarderioNetworkPrinterWrapper(PrinterInstanceConfig printerInstanceInfo, int printerNumber, EmulatorModelType model)
		{
			m_printerMutualConfig = new PrinterMutualConfig();
			m_printerMutualConfig.RibbonRemainingPercent = 50;
			m_printerMutualConfig.HasFlipper = false;
			m_printerMutualConfig.HasLaminator = false;
			m_printerMutualConfig.HasMagEncoder = false;
			m_printerMutualConfig.FirmwareVersion = new Version(1, 1, 1, 1);
			m_printerMutualConfig.HasDualInputHopper = false;
			m_printerMutualConfig.RibbonGenericPartNumber = "Generic Part Number";
			m_printerMutualConfig.RibbonSecureMarkPartNumber = "SM Part Number";
			m_printerMutualConfig.RibbonType = "YMC";
			m_printerMutualConfig.RibbonTypeID = 1;
			m_printerMutualConfig.SecureMarkEnabled = false;
			ConstructorCommon(printerInstanceInfo, printerNumber, model);
		}

		/// <summary>
		/// This constructor sets up up the Network Printer Emulator
		/// </summary>
		/// <param name="printerInstanceInfo">Parameters used to set up this printer instance</param>
		/// <param name="printerNumber">Numeric ID of this emulator to differentiate it from other instances of the emulators</param>
		private void ConstructorCommon(PrinterInstanceConfig printerInstanceInfo, int printerNumber, EmulatorModelType model)
		{
			m_printerInstanceConfig = printerInstanceInfo;
			m_printerNumber = printerNumber;
			m_model = model;
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: printerInstance.InstanceName={0}", printerInstanceInfo.InstanceName);
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: printerInstance.PrinterModel={0}", printerInstanceInfo.PrinterModel.ToString());
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: printerInstance.DriverName={0}", printerInstanceInfo.DriverName);
			NetworkCommunicationParameters.DetermineOurIp();

			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Establishing Server Communication");
			m_printerInformationSource = new HardPrinterInfoSource(m_printerInstanceConfig, m_printerMutualConfig, model);

			SelectProperEmulation();

			if (m_networkPrinterEmulator == null)
			{
				NetworkPrinterTrace.Level = System.Diagnostics.TraceEventType.Error;
				NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: No network printer emulator object to wrap");
				throw new ArgumentOutOfRangeException("GarderioNetworkPrinterEmulator: No network printer emulator object to wrap");
			}
		}
		#endregion

		#region Event Handling

		/// <summary>
		/// This event is to notify receivers of a new job being sent to the printer
		/// </summary>
		public event JobReceivedEventHandler JobReceived;
		/// <summary>
		/// Calls all handlers of event JobReceived
		/// </summary>
		/// <param name="evJobReceivedEvent">information passed by the delegate object to all its listeners</param>
		private void FirePrintServerJobReceived(JobReceivedEventArgs evJobReceivedEvent)
		{
			if (JobReceived != null)
			{
				NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Firing JobReceived event");
				JobReceived(this, evJobReceivedEvent);
			}
		}

		/// <summary>
		/// This event is to notify receivers of a new job being printered on the printer
		/// </summary>
		public event NetworkPrinterPagePrintedEventHandler NetworkPrinterPagePrinted;
		/// <summary>
		/// Calls all handlers of event PrinterPagePrinted
		/// </summary>
		/// <param name="evPrinterPagePrintedEvent">information passed by the delegate object to all its listeners</param>
		private void FirePrinterPagePrinted(NetworkPrinterPagePrintedEventArgs evPrinterPagePrintedEvent)
		{
			if (NetworkPrinterPagePrinted != null)
			{
				NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Firing PrinterPagePrinted event");
				NetworkPrinterPagePrinted(this, evPrinterPagePrintedEvent);
			}
		}

		/// <summary>
		/// This will manage an event sent by the print server that a new job is beeing sent to the printer
		/// </summary>
		/// <param name="sender">Print Server C102 object</param>
		/// <param name="evPrintServerJobReceivedEvent">Job received event information</param>
		internal void PrintServerJobReceivedEventHandler(object sender, JobReceivedEventArgs evPrintServerJobReceivedEvent)
		{
			// Make sure its a real job (more than 0 bytes)
			if (evPrintServerJobReceivedEvent.Job.PrintData.Length != 0)
			{
				FirePrintServerJobReceived(evPrintServerJobReceivedEvent);
			}
		}

		/// <summary>
		/// This will manage an event sent by the network printer that a page is being printered to the printer
		/// </summary>
		/// <param name="sender">Network Printer Emulator object</param>
		/// <param name="evPrinterPagePrintedEvent">Printer Page Printed event information</param>
		private void PrinterPagePrintedEventHandler(object sender, NetworkPrinterPagePrintedEventArgs evPrinterPagePrintedEvent)
		{
			FirePrinterPagePrinted(evPrinterPagePrintedEvent);
		}

		#endregion

		#region IGarderioNetworkPrinterEmulator Members

		ICommunicationPipePublic IGarderioNetworkPrinterEmulatorPublic.CommunicationPipe
		{
			get { return m_networkPrinterEmulator.CommunicationPipe; }
			set { m_networkPrinterEmulator.CommunicationPipe = value; }
		}

		ICommunicationPipePublic IGarderioNetworkPrinterEmulatorPrivate.CommunicationPipe
		{
			get { return m_networkPrinterEmulator.CommunicationPipe; }
			set { m_networkPrinterEmulator.CommunicationPipe = value; }
		}

		Garderio.Emulators.PrintServerEmulators.IPrintServerPublic IGarderioNetworkPrinterEmulatorPublic.PrintServer
		{
			get { return m_networkPrinterEmulator.PrintServer; }
			set { m_networkPrinterEmulator.PrintServer = value; }
		}

		Garderio.Emulators.PrintServerEmulators.IPrintServerPublic IGarderioNetworkPrinterEmulatorPrivate.PrintServer
		{
			get { return m_networkPrinterEmulator.PrintServer; }
			set { m_networkPrinterEmulator.PrintServer = value; }
		}

		IPrinterEmulatorPublic IGarderioNetworkPrinterEmulatorPublic.PrinterEngine
		{
			get { return m_networkPrinterEmulator.PrinterEngine; }
			set { m_networkPrinterEmulator.PrinterEngine = value; }
		}

		IPrinterEmulatorPublic IGarderioNetworkPrinterEmulatorPrivate.PrinterEngine
		{
			get { return m_networkPrinterEmulator.PrinterEngine; }
			set { m_networkPrinterEmulator.PrinterEngine = value; }
		}

		public PrinterInstanceConfig PrinterInstanceInfo
		{
			get { return m_printerInstanceConfig; }
		}

		void IGarderioNetworkPrinterEmulatorPrivate.ThreadStartHandler()
		{
			// do nothing
		}

		#endregion

		#region Object Creation

		private void SelectProperEmulation()
		{
			switch (m_model)
			{
				case (EmulatorModelType.HDP5000):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network HDP5000");
					m_networkPrinterEmulator = new CNetworkHDP5000(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC1000M):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC1000M");
					m_networkPrinterEmulator = new CNetworkDTC1000M(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC1000):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC1000");
					m_networkPrinterEmulator = new CNetworkDTC1000(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC4000):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC4000");
					m_networkPrinterEmulator = new CNetworkDTC4000(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC4500):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC4500");
					m_networkPrinterEmulator = new CNetworkDTC4500(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC1000Me):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC1000Me");
					m_networkPrinterEmulator = new CNetworkDTC1000Me(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.C50):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network C50");
					m_networkPrinterEmulator = new CNetworkC50(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC1250e):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC1250e");
					m_networkPrinterEmulator = new CNetworkDTC1250e(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC4250e):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC4250e");
					m_networkPrinterEmulator = new CNetworkDTC4250e(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.DTC4500e):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network DTC4500e");
					m_networkPrinterEmulator = new CNetworkDTC4500e(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				case (EmulatorModelType.HDP8500):
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Emulating a network HDP8500");
					m_networkPrinterEmulator = new CNetworkHDP8500(m_printerInstanceConfig, m_printerInformationSource, m_printerNumber, NetworkCommunicationParameters.IpAddress);
					break;
				default:
					NetworkPrinterTrace.Level = System.Diagnostics.TraceEventType.Error;
					NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: UNKNOWN PRINTER MODEL");
					m_networkPrinterEmulator = null;
					break;
			}

			if (m_networkPrinterEmulator != null)
			{
				m_networkPrinterEmulator.JobReceived += new Garderio.Emulators.PrinterEmulators.JobReceivedEventHandler(PrintServerJobReceivedEventHandler);
				m_networkPrinterEmulator.NetworkPrinterPagePrinted += new NetworkPrinterPagePrintedEventHandler(PrinterPagePrintedEventHandler);
			}
		}

		#endregion

		#region IPrinterEmulatorProcessing Members

		/// <summary>
		/// Starts the threads up
		/// </summary>
		public void Start()
		{
			if (m_threadsStarted == false)
			{
				CreateThreads();
				StartThreads();
				m_threadsStarted = true;
			}
		}

		private void CreateThreads()
		{
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator.CreateThreads: threads being created");
			m_networkPrinterEmulatorThread = new System.Threading.Thread(new System.Threading.ThreadStart(m_networkPrinterEmulator.ThreadStartHandler));
			m_networkPrinterEmulatorThread.Name = "NetworkPrinterEmulator_" + m_printerNumber.ToString();
			m_networkPrinterEmulatorThread.IsBackground = true;
		}

		private void StartThreads()
		{
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator.StartThreads: Starting Network Printer Thread");
			m_networkPrinterEmulator.Start();
			m_networkPrinterEmulatorThread.Start();
		}

		/// <summary>
		/// Stops the threads
		/// </summary>
		public void Stop()
		{
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator.Stop: Stoping the print server emulator");
			if (m_threadsStarted)
			{
				StopThreads();
				EliminateThreads();
			}

		}

		private void StopThreads()
		{
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator.StopThreads: Stoping Threads");
			if (m_networkPrinterEmulator != null)
			{
				NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator: Stoping wrapped network printer emulator");
				m_networkPrinterEmulator.Stop();
			}
		}

		private void EliminateThreads()
		{
			NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinterEmulator.EliminateThreads: distroying print server and printer engine");
			m_networkPrinterEmulatorThread.Abort();
			m_networkPrinterEmulatorThread = null;
		}

		#endregion

		/// <summary>
		/// Hook the emulator library objects into this wrapper.
		/// </summary>
		public void HookPrinterToServer()
		{
		}

		#region IDisposable Members

		/// <summary>
		/// Class Destructor
		/// </summary>
		~GarderioNetworkPrinterWrapper()
		{
			// Do not re-create Dispose clean-up code here.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing)
				{
					DisposeManagedObjects();
				}
				DisposeUnmanagedObjects();
				m_isDisposed = true;
			}
		}

		private void DisposeUnmanagedObjects()
		{

			if (m_networkPrinterEmulator != null)
			{
				m_networkPrinterEmulator.Dispose();
				m_networkPrinterEmulator = null;
			}
			if (m_networkPrinterEmulatorThread != null)
			{
				m_networkPrinterEmulatorThread.Abort();
				m_networkPrinterEmulatorThread = null;
			}

			if (NetworkPrinterPagePrinted != null)
			{
				Delegate[] invokationList = NetworkPrinterPagePrinted.GetInvocationList();
				foreach (Delegate function in invokationList)
				{
					try
					{
						NetworkPrinterPagePrinted -= (NetworkPrinterPagePrintedEventHandler)function;
					}
					catch (Exception e)
					{
						NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinter.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}
				}
				NetworkPrinterPagePrinted = null;
			}

			if (JobReceived != null)
			{
				Delegate[] invokationList = JobReceived.GetInvocationList();
				foreach (Delegate function in invokationList)
				{
					try
					{
						JobReceived -= (JobReceivedEventHandler)function;
					}
					catch (Exception e)
					{
						NetworkPrinterTrace.TraceInfo("GarderioNetworkPrinter.DisposeUnmanagedObjects: Exception={0} ", e.Message);
					}
				}
				JobReceived = null;
			}

		}

		private void DisposeManagedObjects()
		{
			m_printerInstanceConfig = null;
			m_printerInformationSource = null;
			m_printerMutualConfig = null;
		}
		#endregion



		#region Member Variables

		private bool m_isDisposed = false;
		private bool m_threadsStarted = false;

		private Garderio.Emulators.PrinterInstanceConfiguration.EmulatorModelType m_model;

		private int m_printerNumber;

		private IGarderioNetworkPrinterEmulatorPrivate m_networkPrinterEmulator;
		// Thread used by the NetworkPrinterEmulator
		private System.Threading.Thread m_networkPrinterEmulatorThread;

		private PrinterMutualConfig m_printerMutualConfig;
		private PrinterInstanceConfig m_printerInstanceConfig;

		private IPrinterInfoSourcePublic m_printerInformationSource;
		#endregion
	}
}
