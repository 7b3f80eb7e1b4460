/*
 * Runs a Windows Forms window that configures, starts and stops one or more network printer
 * emulators, and shows what they receive. Picking a model fills the ribbon, film and lamination
 * lists and a checklist of hardware features. The start button copies those choices into one
 * shared config object, creates the requested number of instances on ports spaced four apart, and
 * subscribes to their job and page events. Those handlers only push a tagged incident onto a
 * synchronized queue; a 100 ms UI timer drains it, shows the last front and back images, lists
 * page descriptions and can save JPGs and job files. Stopping stops and disposes every instance
 * and unlocks the controls that were frozen while emulation ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using Garderio.Emulators;
using Garderio.Emulators.PrinterEmulators;
using Garderio.Emulators.NetworkPrinterEmulators;
using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintJobDataParsers;
using PrinterInstance = Garderio.Emulators.NetworkPrinterEmulators.GarderioNetworkPrinterWrapper;

namespace EmulatorApp
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        private ArrayList m_printJobs = new ArrayList();

        /// <summary>
        /// Flipped on each click of the start/stop button, so its new value picks the start or stop
        /// branch; it starts false, so the first click starts.
        /// </summary>
        bool m_emulationStarted = false;

        // Debugging variables
        int m_jobRecievedNumber = 0;
        /// <summary>
        /// Counts only pages that carried raw buffers, and numbers both their list entries and
        /// their saved JPG files; it is never reset, so numbering continues across stop and start.
        /// </summary>
        int m_pagePrintedNumber = 0;

        /// <summary>
        /// Every instance started by the last start click; the stop branch walks it to stop and
        /// dispose each one, then empties it.
        /// </summary>
        private ArrayList m_printerInstanceList = new ArrayList();

        /// <summary>
        /// Plain backing queue; it is only reached through the synchronized wrapper below, so both
        /// producers and the timer share one lock.
        /// </summary>
        private Queue m_notSyncedQueue;
        /// <summary>
        /// Synchronized wrapper, so Enqueue from the emulator event handlers and Count/Dequeue in
        /// the timer handler each run under one lock.
        /// </summary>
        private Queue m_syncedQueue;

        /// <summary>
        /// These strings are both the text shown in the feature checklist and the keys matched with
        /// Contains when starting and in ItemCheck, so any new text must stay unique and must not
        /// contain another entry's text.
        /// </summary>
        private string m_sHasLaminator = "Has Laminator";
        private string m_sHasFlipper = "Has Flipper";
        private string m_sHasMagEncoder = "Has Mag Encoder";
        private string m_sHasSmartcardEncoder = "Has SmartCard Encoder";
        private string m_sHasMifareEncoder = "Has MiFare Encoder";
        private string m_sHasProxEncoder = "Has Prox Encoder";
        private string m_sHasIClassEncoder = "Has IClass Encoder";
        private string m_sHasBarcodeReader = "Has Barcode Reader";
        private string m_sHasLaserEngraver = "Has Laser Engraver";
        private string m_sHasLaserEncoder = "Has Laser Encoder";
        private string m_sHasDualInputHopper = "Has Dual Input Hopper";
        private string m_sHasDualOutputHopper = "Has Dual Output Hopper";

        /// <summary>
        /// Created once in the constructor and reused on every start; the same object is handed to
        /// every instance in a run.
        /// </summary>
        private PrinterMutualConfig m_printerMutualConfig = null;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox grpPrintServer;
        private System.Windows.Forms.Label lblNumPort;
        private System.Windows.Forms.CheckBox chkSupportRaw;
        private System.Windows.Forms.CheckBox chkSaveJobsToPrn;
        private System.Windows.Forms.Label lblIpAddress;
        private System.Windows.Forms.NumericUpDown numPort;
        private System.Windows.Forms.NumericUpDown numEmulators;
        private System.Windows.Forms.Label lblNumEmulators;
        private System.Windows.Forms.Button btnStartStop;
        private System.Windows.Forms.GroupBox grpPrinterEmulator;
        private System.Windows.Forms.Label lblFeedTime;
        private System.Windows.Forms.NumericUpDown nudFeedTime;
        private System.Windows.Forms.Label lblTransferTime;
        private System.Windows.Forms.Label lblPanelPrintTime;
        private System.Windows.Forms.Label lblPercentRemaining;
        private System.Windows.Forms.NumericUpDown nudTransferTime;
        private System.Windows.Forms.NumericUpDown nudPanelTime;
        private System.Windows.Forms.NumericUpDown nudPercentRemaining;
        private System.Windows.Forms.CheckedListBox clbHardwareFeatures;
        private System.Windows.Forms.CheckBox chkSavePagesToJpg;
        private System.Windows.Forms.Label lblLamType;
        private System.Windows.Forms.Label lblFilmType;
        private System.Windows.Forms.ListBox lstLamType;
        private System.Windows.Forms.ListBox lstFilmType;
        private System.Windows.Forms.Label lblPrinterType;
        private System.Windows.Forms.Label lblRibbonType;
        private System.Windows.Forms.ListBox lstRibbonType;
        private System.Windows.Forms.ListBox lstPrinterType;
        private System.Windows.Forms.PictureBox picFront;
        private System.Windows.Forms.PictureBox picBack;
        private System.Windows.Forms.Label lblFront;
        private System.Windows.Forms.Label lblBack;
        private System.Windows.Forms.ListBox lstPagesSeen;
        private System.Windows.Forms.Label lblPrinterStartedNum;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblHardwareFeatures;

        /// <summary>
        /// Pairs an incident kind with its payload so the event handlers can queue work for the UI
        /// timer. The payload type depends on the kind: a printed page for a page incident, the
        /// whole JobReceivedEventArgs for a job incident, and the timer's casts rely on this
        /// pairing.
        /// </summary>
        public class MainPollingIncidentEncapsulationType
        {
            private MainPollingIncidentSeenType m_incidentSeen;
            private object m_objectMarriedToIncident;

            public MainPollingIncidentEncapsulationType(
                MainPollingIncidentSeenType theIncident,
                object theObject)
            {
                m_incidentSeen = theIncident;
                m_objectMarriedToIncident = theObject;
            }

            public MainPollingIncidentSeenType EventSeen
            {
                get { return m_incidentSeen; }
                set { m_incidentSeen = value; }
            }

            /// <summary>
            /// Typed as object; the reader must cast it according to EventSeen.
            /// </summary>
            public object ObjectMarriedToIncident
            {
                get { return m_objectMarriedToIncident; }
                set { m_objectMarriedToIncident = value; }
            }
        }

        /// <summary>
        /// Kinds of incident the timer handler knows how to show; any other value falls to its
        /// default branch and is dropped.
        /// </summary>
        public enum MainPollingIncidentSeenType
        {
            PRINTER_PAGE_PRINTED = 0,
            PRINT_SERVER_JOB_RECEVIEVED = 1
        }

        /// <summary>
        /// Builds the controls, wires the queue and timer, refills the model list from the enum and
        /// selects a default model, which fills the dependent lists through the selection handler.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            lstPagesSeen.Items.Clear();

            // The wrapper is created over the plain queue; enqueueing and dequeueing must go
            // through m_syncedQueue to get its locking.
            m_notSyncedQueue = new Queue();
            m_syncedQueue = Queue.Synchronized
                (m_notSyncedQueue);

            // The Windows Forms timer ticks on the UI thread, so at 100 ms the queue is drained
            // about ten times a second and the handler can touch controls directly.
            timer1.Interval = 100;
            timer1.Enabled = true;
            timer1.Start();

            timer1.Tick +=new EventHandler(timer1_Tick);

            // Get hardware features

            lstPrinterType.Items.Clear();

            // Replaces the designer's fixed model names with the enum's names in declaration
            // order, so a list index cast back to EmulatorModelType only holds while the enum's
            // values run 0, 1, 2 in that same order.
            foreach (string sPrinterModel in Enum.GetNames(typeof(EmulatorModelType)))
            {
                lstPrinterType.Items.Add(sPrinterModel);
            }

            // Setting the index raises SelectedIndexChanged, which fills the ribbon, film and
            // lamination lists and the feature checklist for this model before the next line runs.
            lstPrinterType.SelectedIndex = (int)(EmulatorModelType.HDP8500);
            // The selection handler has just set index 0; this overrides it to the second ribbon,
            // so the default model's ribbon list must have at least two entries or this throws.
            lstRibbonType.SelectedIndex = 1;

            m_printerMutualConfig = new PrinterMutualConfig();
        }
       
        /// <summary>
        /// Rebuilds every dependent list for the chosen model: each switch below appends one or
        /// more feature items with a default check state, then a final switch fills the consumables
        /// lists and shows or hides film and lamination. A model listed in every switch ends with
        /// twelve features, five of them checked; a model listed in none gets an empty checklist,
        /// so every feature flag stays false when it starts.
        /// </summary>
        private void lstPrinterType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            lstRibbonType.Items.Clear();
            lstFilmType.Items.Clear();
            lstLamType.Items.Clear();
            clbHardwareFeatures.Items.Clear();

            // Relies on list index equalling the enum value, which the constructor sets up by
            // filling the list from Enum.GetNames.
            EmulatorModelType selectedModel = (EmulatorModelType)lstPrinterType.SelectedIndex;

            // Set hardware features
            switch (selectedModel)
            {
                // Each switch adds its items at the end of the list, so the checklist order is
                // fixed by the order of these switches, not by the model.
                case EmulatorModelType.DTC4500:                 // Has laminator
                case EmulatorModelType.DTC4500e:
                case EmulatorModelType.HDP5000:
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasLaminator);
                    // Items.Count - 1 is the item just added; checking the laminator item raises
                    // ItemCheck, which shows the lamination list and label until the consumables
                    // switch sets their visibility for this model.
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, true);

                    break;
            }

            switch (selectedModel)
            {
                case EmulatorModelType.DTC1000:                 // Has flipper
                case EmulatorModelType.DTC4000:
                case EmulatorModelType.DTC4500:
                case EmulatorModelType.C50:
                case EmulatorModelType.DTC1250e:
                case EmulatorModelType.DTC4250e:
                case EmulatorModelType.DTC4500e:
                case EmulatorModelType.HDP5000:
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasFlipper);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, true);

                    break;
            }

            switch (selectedModel)
            {
                case EmulatorModelType.DTC1000:                 // All different magnetic encoders
                case EmulatorModelType.DTC4000:
                case EmulatorModelType.DTC4500:
                case EmulatorModelType.C50:
                case EmulatorModelType.DTC1250e:
                case EmulatorModelType.DTC4250e:
                case EmulatorModelType.DTC4500e:
                case EmulatorModelType.HDP5000:
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasMagEncoder);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, true);

                    break;
            }

            switch (selectedModel)
            {
                case EmulatorModelType.DTC1000:
                case EmulatorModelType.DTC4000:
                case EmulatorModelType.DTC4500:
                case EmulatorModelType.C50:
                case EmulatorModelType.DTC1250e:
                case EmulatorModelType.DTC4250e:
                case EmulatorModelType.DTC4500e:
                case EmulatorModelType.HDP5000:
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasSmartcardEncoder);
                    // The encoder options below are added unchecked, so these features are off
                    // unless the user ticks them before starting.
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    break;
            }

            switch (selectedModel)
            {
                case EmulatorModelType.DTC1000:
                case EmulatorModelType.DTC4000:
                case EmulatorModelType.DTC4500:
                case EmulatorModelType.C50:
                case EmulatorModelType.DTC1250e:
                case EmulatorModelType.DTC4250e:
                case EmulatorModelType.DTC4500e:
                case EmulatorModelType.HDP5000:
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasProxEncoder);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    clbHardwareFeatures.Items.Add(m_sHasMifareEncoder);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    clbHardwareFeatures.Items.Add(m_sHasIClassEncoder);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    break;
            }

            // Only the one model named here gets the barcode reader and the two laser options.
            switch (selectedModel)
            {
                case EmulatorModelType.HDP8500:                 // HDP 8500 has the following features

                    clbHardwareFeatures.Items.Add(m_sHasBarcodeReader);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    clbHardwareFeatures.Items.Add(m_sHasLaserEngraver);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    clbHardwareFeatures.Items.Add(m_sHasLaserEncoder);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, false);

                    break;
            }

            // Dual input hopper is added checked for these models; the next switch adds dual
            // output only for a single model.
            switch (selectedModel)
            {
                case EmulatorModelType.DTC4000:                 // These following have dual hoppers
                case EmulatorModelType.DTC4500:
                case EmulatorModelType.DTC4250e:
                case EmulatorModelType.DTC4500e:
                case EmulatorModelType.HDP5000:
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasDualInputHopper);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, true);

                    break;
            }

            switch (selectedModel)
            {
                case EmulatorModelType.HDP8500:

                    clbHardwareFeatures.Items.Add(m_sHasDualOutputHopper);
                    clbHardwareFeatures.SetItemChecked(clbHardwareFeatures.Items.Count - 1, true);

                    break;
            }

            // Set printer ribbon type based on which printer they have chosen
            // Also enable / disable the Film type

            switch (selectedModel)
            {
                // Each branch loads that model's ribbon list and selects its first entry; film is
                // shown only for the two models with a FilmList, lamination only for models with a
                // LamList.
                case EmulatorModelType.DTC1000M:
                    {
                        lstRibbonType.Items.AddRange(DTC1000MPrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        // Film is both disabled and hidden here; the start branch reads film
                        // settings only when the list is visible.
                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;
                    }
                    break;

                case EmulatorModelType.DTC1000:
                    {
                        lstRibbonType.Items.AddRange(DTC1000PrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;
                    }
                    break;

                case EmulatorModelType.DTC4000:
                    {
                        lstRibbonType.Items.AddRange(DTC4000PrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;
                    }
                    break;

                case EmulatorModelType.DTC4500:
                    {
                        lstRibbonType.Items.AddRange(DTC4500PrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Items.AddRange(DTC4500PrinterEngine.LamList);
                        // Items were cleared at the top of the handler, so index 0 is the first
                        // entry of the list just added.
                        lstLamType.SelectedIndex = 0;

                        lstLamType.Visible = true;
                        lblLamType.Visible = true;
                    }
                    break;

                case EmulatorModelType.DTC1000Me:
                    {
                        lstRibbonType.Items.AddRange(DTC1000MePrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;

                    }
                    break;

                case EmulatorModelType.C50:
                    {
                        lstRibbonType.Items.AddRange(C50PrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;
                    }
                    break;

                case EmulatorModelType.DTC1250e:
                    {
                        lstRibbonType.Items.AddRange(DTC1250ePrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;
                    }
                    break;

                case EmulatorModelType.DTC4250e:
                    {
                        lstRibbonType.Items.AddRange(DTC4250ePrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;


                        // Lamination
                        lstLamType.Visible = false;
                        lblLamType.Visible = false;
                    }
                    break;

                case EmulatorModelType.DTC4500e:
                    {
                        lstRibbonType.Items.AddRange(DTC4500ePrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Enabled = false;
                        lstFilmType.Visible = false;
                        lblFilmType.Visible = false;

                        // Lamination
                        lstLamType.Items.AddRange(DTC4500ePrinterEngine.LamList);
                        lstLamType.SelectedIndex = 0;

                        lstLamType.Visible = true;
                        lblLamType.Visible = true;
                    }
                    break;

                case EmulatorModelType.HDP5000:
                    {
                        lstRibbonType.Items.AddRange(HDP5000PrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        // The film list is enabled here as well as shown, because other branches
                        // disable it.
                        lstFilmType.Items.AddRange(HDP5000PrinterEngine.FilmList);
                        lstFilmType.SelectedIndex = 0;
                        lstFilmType.Enabled = true;
                        lstFilmType.Visible = true;
                        lblFilmType.Visible = true;

                        // Lamination
                        lstLamType.Items.AddRange(HDP5000PrinterEngine.LamList);
                        lstLamType.SelectedIndex = 0;

                        // Lamination
                        lstLamType.Visible = true;
                        lblLamType.Visible = true;
                    }
                    break;

                case EmulatorModelType.HDP8500:
                    {
                        lstRibbonType.Items.AddRange(HDP8500PrinterEngine.RibbonList);
                        lstRibbonType.SelectedIndex = 0;

                        lstFilmType.Items.AddRange(HDP8500PrinterEngine.FilmList);
                        lstFilmType.SelectedIndex = 0;
                        lstFilmType.Enabled = true;
                        lstFilmType.Visible = true;
                        lblFilmType.Visible = true;

                        // Lamination
                        lstLamType.Items.AddRange(HDP8500PrinterEngine.LamList);
                        lstLamType.SelectedIndex = 0;

                        lstLamType.Visible = true;
                        lblLamType.Visible = true;
                    }
                    break;
            }

            // Control.Visible reads false while the form itself is not shown, so during
            // construction these two re-selections are skipped and only take effect once the
            // window is up.
            if (lstLamType.Visible)
            {
                lstLamType.SelectedIndex = 0;
            }

            if (lstFilmType.Visible)
            {
                lstFilmType.SelectedIndex = 0;
            }

            // Leaves the first ribbon selected for every model; the constructor's later assignment
            // is the only place that picks a different default.
            lstRibbonType.SelectedIndex = 0;
        }


        /// <summary>
        /// This will be called by the Printer emulator when a page is printed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void garderioNetworkPrinterEmulator_PrinterPagePrinted(
            object sender,
            NetworkPrinterPagePrintedEventArgs e)
        {
            // Raised by an emulator, which may not be on the UI thread, so the page is only
            // wrapped and queued here; the timer does all control updates.
            MainPollingIncidentEncapsulationType encapsulatedIncident
                = new MainPollingIncidentEncapsulationType(
                MainPollingIncidentSeenType.PRINTER_PAGE_PRINTED,
                e.PrinterPage);

            // Goes through the synchronized wrapper so concurrent printers can enqueue safely.
            m_syncedQueue.Enqueue(encapsulatedIncident);
        }

        private void garderioNetworkPrinterEmulator_PrintServerJobReceived(
            object sender,
            JobReceivedEventArgs e)
        {
            MainPollingIncidentEncapsulationType encapsulatedIncident
                = new MainPollingIncidentEncapsulationType(
                MainPollingIncidentSeenType.PRINT_SERVER_JOB_RECEVIEVED,
                e);

            // Queues the whole event args rather than just the job, because the timer also reads
            // the instance's port from it.
            m_syncedQueue.Enqueue(encapsulatedIncident);
        }

        /// <summary>
        /// Starting copies the UI into the shared config, creates and starts the instances, then
        /// freezes the inputs; stopping stops and disposes every instance and unfreezes them.
        /// </summary>
        private void btnStartStop_Click(object sender, System.EventArgs e)
        {
            // Toggled first, so a true value here means this click is a start.
            m_emulationStarted = !m_emulationStarted;

            if (m_emulationStarted)
            {
                // Starting
                btnStartStop.Text = "STARTING";
                btnStartStop.Enabled = false;

                lstPagesSeen.Items.Clear();

                IGarderioNetworkPrinterEmulatorPublic currPrinter;
                // Base port for the first instance; each later instance adds four to it.
                int currPrinterPort = (int)numPort.Value;

                // The config object survives earlier runs, so every feature is reset first;
                // features absent from the current model's checklist then stay false.
                m_printerMutualConfig.HasLaminator = false;
                m_printerMutualConfig.HasFlipper = false;
                m_printerMutualConfig.HasMagEncoder = false;
                m_printerMutualConfig.HasContactEncoder = false;
                m_printerMutualConfig.HasProxEncoder = false;
                m_printerMutualConfig.HasMifareEncoder = false;
                m_printerMutualConfig.HasIClassEncoder = false;
                m_printerMutualConfig.HasBarcodeReader = false;
                m_printerMutualConfig.HasLaserEngraver = false;
                m_printerMutualConfig.HasLaserEncoder = false;
                m_printerMutualConfig.HasDualInputHopper = false;
                m_printerMutualConfig.HasDualOutputHopper = false;

                // Each item's text selects a flag with Contains and its check box gives the value;
                // items matching none of the strings are ignored.
                for (int iCounter = 0; iCounter < clbHardwareFeatures.Items.Count; iCounter++)
                {
                    string sHardwareFeature = clbHardwareFeatures.Items[iCounter].ToString();
                    bool bHardwareFeature = clbHardwareFeatures.GetItemChecked(iCounter);

                    if (sHardwareFeature.Contains(m_sHasLaminator))
                    {
                        m_printerMutualConfig.HasLaminator = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasFlipper))
                    {
                        m_printerMutualConfig.HasFlipper = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasMagEncoder))
                    {
                        m_printerMutualConfig.HasMagEncoder = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasSmartcardEncoder))
                    {
                        m_printerMutualConfig.HasContactEncoder = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasProxEncoder))
                    {
                        m_printerMutualConfig.HasProxEncoder = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasMifareEncoder))
                    {
                        m_printerMutualConfig.HasMifareEncoder = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasIClassEncoder))
                    {
                        m_printerMutualConfig.HasIClassEncoder = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasBarcodeReader))
                    {
                        m_printerMutualConfig.HasBarcodeReader = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasLaserEngraver))
                    {
                        m_printerMutualConfig.HasLaserEngraver = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasLaserEncoder))
                    {
                        m_printerMutualConfig.HasLaserEncoder = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasDualInputHopper))
                    {
                        m_printerMutualConfig.HasDualInputHopper = bHardwareFeature;
                    }
                    else if (sHardwareFeature.Contains(m_sHasDualOutputHopper))
                    {
                        m_printerMutualConfig.HasDualOutputHopper = bHardwareFeature;
                    }
                }

                // Set mutual config based on the UI
                m_printerMutualConfig.CardSize = MediaSize.CR80;
                // Assumes a ribbon is selected; SelectedItem would be null on an empty list and
                // ToString would throw.
                m_printerMutualConfig.RibbonType = lstRibbonType.SelectedItem.ToString();
                // The ribbon ID is the list index cast to byte, so a list past 256 entries would
                // wrap.
                m_printerMutualConfig.RibbonTypeID = (byte)lstRibbonType.SelectedIndex;
                m_printerMutualConfig.RibbonRemainingPercent = (int)nudPercentRemaining.Value;

                // Film and lamination are written only when their list is visible; when hidden,
                // the shared config keeps whatever those fields held from an earlier start.
                if (lstFilmType.Visible)
                {
                    m_printerMutualConfig.FilmType = lstFilmType.SelectedItem.ToString();
                    m_printerMutualConfig.FilmTypeID = (byte)lstFilmType.SelectedIndex;
                    m_printerMutualConfig.FilmRemainingPercent = (int)nudPercentRemaining.Value;
                }

                if (lstLamType.Visible)
                {
                    m_printerMutualConfig.LaminationType = lstLamType.SelectedItem.ToString();
                    m_printerMutualConfig.LaminationTypeID = (byte)lstLamType.SelectedIndex;
                    m_printerMutualConfig.LaminationRemainingPercent = (int)nudPercentRemaining.Value;
                }

                // Model, like the consumables, comes from list indices, so this is read at the
                // moment of the click.
                m_printerMutualConfig.Model = (EmulatorModelType)lstPrinterType.SelectedIndex;

                // Start all the printers
                for (int iCounter = 0; iCounter < (int)numEmulators.Value; ++iCounter)
                {
                    // The loop runs on the UI thread and blocks message handling, so Update forces
                    // this progress label to repaint while instances are being created.
                    lblPrinterStartedNum.Text = iCounter.ToString();
                    lblPrinterStartedNum.Update();

                    // Each instance gets its own small config with port, name and model, while the
                    // shared config carries hardware and consumables.
                    PrinterInstanceConfig instanceConfiguration = new PrinterInstanceConfig();
                    instanceConfiguration.RibbonTypeID = (byte)lstRibbonType.SelectedIndex;

                    instanceConfiguration.PortNumber = currPrinterPort;
                    // Name is the model name followed by the loop index, so the first instance
                    // ends in 0.
                    instanceConfiguration.InstanceName =
                        m_printerMutualConfig.Model.ToString() + iCounter.ToString();
                    instanceConfiguration.PrinterModel =
                        m_printerMutualConfig.Model;

                    // The same m_printerMutualConfig reference is passed to every instance in this
                    // run.
                    currPrinter = new GarderioNetworkPrinterWrapper(instanceConfiguration, iCounter, m_printerMutualConfig);

                    // Raw support, JPG saving and the three timings are applied per instance after
                    // construction and before Start.
                    currPrinter.PrintServer.SupportRaw = chkSupportRaw.Checked;
                    currPrinter.PrinterEngine.SavePagesToJpg = chkSavePagesToJpg.Checked;

                    currPrinter.PrinterEngine.PanelPrintTime = (int)nudPanelTime.Value;
                    currPrinter.PrinterEngine.FeedTime = (int)nudFeedTime.Value;
                    currPrinter.PrinterEngine.TransferTime = (int)nudTransferTime.Value;

                    ((IPrinterEmulatorProcessingPublic)currPrinter).JobReceived +=
                        new JobReceivedEventHandler(garderioNetworkPrinterEmulator_PrintServerJobReceived);
                    // Both handlers are attached before Start so no job or page from this instance
                    // is missed.
                    currPrinter.NetworkPrinterPagePrinted +=
                        new NetworkPrinterPagePrintedEventHandler(garderioNetworkPrinterEmulator_PrinterPagePrinted);

                    // Added before Start so the stop branch will reach it even if it is already
                    // running.
                    m_printerInstanceList.Add(currPrinter);

                    ((IPrinterEmulatorProcessingPublic)currPrinter).Start();

                    // Each instance takes a block of four ports: with a base of 5400 and three
                    // emulators they start at 5400, 5404 and 5408; the designer limits allow up to
                    // 9100 plus 49 times 4, which is 9296.
                    currPrinterPort += 4;           // Printer uses 4 ports
                }

                lblPrinterStartedNum.Text = "All Started";

                // Every input that fed the configuration is disabled while instances run, so the
                // UI cannot show settings they are not using.
                nudPercentRemaining.Enabled = false;
                clbHardwareFeatures.Enabled = false;
                lstRibbonType.Enabled = false;
                lstFilmType.Enabled = false;
                lstLamType.Enabled = false;
                lstPrinterType.Enabled = false;

                numEmulators.Enabled = false;
                numPort.Enabled = false;
                chkSavePagesToJpg.Enabled = false;
                chkSaveJobsToPrn.Enabled = false;
                chkSupportRaw.Enabled = false;

                btnStartStop.Text = "Stop Emulators";
                btnStartStop.Enabled = true;

                nudPanelTime.Enabled = false;
                nudTransferTime.Enabled = false;
                nudFeedTime.Enabled = false;

                // Shown only once all instances are started, with a green background to mark
                // emulation as running.
                lblIpAddress.Text = NetworkCommunicationParameters.IpAddress;
                lblIpAddress.BackColor = System.Drawing.Color.LightGreen;
            }
            else
            {
                // Stopping
                btnStartStop.Text = "STOPPING";
                btnStartStop.Enabled = false;

                // Each instance is stopped before it is disposed.
                foreach (PrinterInstance currPrinter in m_printerInstanceList)
                {
                    currPrinter.Stop();
                    currPrinter.Dispose();
                }

                // Emptied so the next start begins with only its own instances.
                m_printerInstanceList.Clear();

                btnStartStop.Text = "Start Emulators";
                btnStartStop.Enabled = true;

                nudPercentRemaining.Enabled = true;
                clbHardwareFeatures.Enabled = true;
                lstRibbonType.Enabled = true;

                // Film and lamination are re-enabled only when visible, matching the state the
                // model handler left them in.
                if (lstFilmType.Visible)
                {
                    lstFilmType.Enabled = true;
                }

                if (lstLamType.Visible)
                {
                    lstLamType.Enabled = true;
                }

                lstPrinterType.Enabled = true;

                numEmulators.Enabled = true;
                numPort.Enabled = true;
                chkSavePagesToJpg.Enabled = true;
                chkSaveJobsToPrn.Enabled = true;
                chkSupportRaw.Enabled = true;

                nudPanelTime.Enabled = true;
                nudTransferTime.Enabled = true;
                nudFeedTime.Enabled = true;

                lblIpAddress.Text = "(IP: None)";
                lblIpAddress.BackColor = System.Drawing.Color.Empty;
            }
        }
        

        /// <summary>
        /// Drains every queued incident on the UI thread. For pages that carry raw buffers, it adds
        /// a list entry with receive time and side, shows the bitmap in the front or back box, and
        /// can save it as a JPG; for jobs, it can write the job data to a file and builds a
        /// description with length, port and time.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Runs until the queue is empty, so a burst of events is handled in one tick; the
            // timer is the only consumer, so the count cannot drop between this check and Dequeue.
            while (m_syncedQueue.Count != 0)
            {
                MainPollingIncidentEncapsulationType currIncOEnc =
                    (MainPollingIncidentEncapsulationType)m_syncedQueue.Dequeue();

                switch (currIncOEnc.EventSeen)
                {
                    case MainPollingIncidentSeenType.PRINTER_PAGE_PRINTED:
                        {
                            // Page incidents always carry a page object, as queued by the
                            // page-printed handler.
                            IParallelPrinterPagePublic currPrinterPage = (IParallelPrinterPagePublic)currIncOEnc.ObjectMarriedToIncident;
                            
                            // Pages with no raw buffers are dropped silently and do not advance
                            // the page counter.
                            if (currPrinterPage.RawBuffers != null)
                            {
                                PrintJobFileInfo currPrintJobInfo =
                                    new PrintJobFileInfo("RawPage", m_pagePrintedNumber);

                                // Receive duration in whole milliseconds, truncated: a page
                                // started 1.5 s before it ended gives 1500.
                                int msTimeRx = (int)(currPrinterPage.TimeEndedRxing - currPrinterPage.TimeStartedRxing).TotalMilliseconds;

                                StringBuilder descriptionBuilder = new StringBuilder(currPrintJobInfo.FileName);
                                descriptionBuilder.Append(" Length:");
                                descriptionBuilder.Append(currPrintJobInfo.Length.ToString());
                                descriptionBuilder.Append(" Time:");
                                descriptionBuilder.Append(currPrinterPage.TimeEndedRxing.ToString());
                                descriptionBuilder.Append(" Delta Rx:");
                                descriptionBuilder.Append(msTimeRx.ToString());
                                descriptionBuilder.Append(" Side:");
                                descriptionBuilder.Append(currPrinterPage.SideNumber.ToString());

                                // A page may have buffers but no bitmap; then it is listed but
                                // neither shown nor saved.
                                if (currPrinterPage.RasterBitmap != null)
                                {
                                    if (currPrinterPage.SideNumber == CardSideType.FrontSide)
                                    {
                                        picFront.SizeMode = PictureBoxSizeMode.StretchImage;
                                        picFront.Image = currPrinterPage.RasterBitmap;
                                    }
                                    else if (currPrinterPage.SideNumber == CardSideType.BackSide)
                                    {
                                        picBack.SizeMode = PictureBoxSizeMode.StretchImage;
                                        picBack.Image = currPrinterPage.RasterBitmap;
                                    }

                                    // Files go to the current working directory named by the
                                    // counter before it is increased, so the first saved page is
                                    // Bitmap0.jpg; an existing file of that name is overwritten.
                                    if (chkSavePagesToJpg.Checked)
                                    {
                                        currPrinterPage.RasterBitmap.Save("Bitmap" + m_pagePrintedNumber + ".jpg",
                                            System.Drawing.Imaging.ImageFormat.Jpeg);
                                    }
                                }

                                // Increased after the file name and list text are built, so both
                                // use the same number.
                                m_pagePrintedNumber++;

                                currPrintJobInfo.Dispose();
                                currPrintJobInfo = null;
                                currPrinterPage = null;

                                // Forces a full collection after each page; the displayed bitmap
                                // stays referenced by its picture box, so only earlier images can
                                // be freed.
                                GC.Collect();

                                // Added after the counter and cleanup so the entry shows only
                                // pages that were fully handled.
                                lstPagesSeen.Items.Add(descriptionBuilder.ToString());
                            }
                        }
                        break;

                    case MainPollingIncidentSeenType.PRINT_SERVER_JOB_RECEVIEVED:
                        {
                            // Job incidents carry the event args, queued that way by the
                            // job-received handler.
                            JobReceivedEventArgs e1 = (JobReceivedEventArgs)currIncOEnc.ObjectMarriedToIncident;

                            PrintJobInfo currPrinterJob =
                                e1.Job;

                            PrintJobFileInfo currPrintJobInfo =
                                new PrintJobFileInfo("Job", m_jobRecievedNumber);

                            // Data is attached and written only when saving is ticked; the length
                            // below is set either way.
                            if (chkSaveJobsToPrn.Checked)
                            {
                                currPrintJobInfo.Data = currPrinterJob.PrintData;
                                currPrintJobInfo.Write();
                            }

                            // Length is taken from the job's print data, so a job whose PrintData
                            // is null throws here.
                            currPrintJobInfo.Length = currPrinterJob.PrintData.Length;

                            m_jobRecievedNumber++;
                            
                            // The description uses the instance's port number, which tells which
                            // emulator received the job.
                            StringBuilder descriptionBuilder = new StringBuilder(currPrintJobInfo.FileName);
                            descriptionBuilder.Append(" Length:");
                            descriptionBuilder.Append(currPrintJobInfo.Length.ToString());
                            descriptionBuilder.Append(" Port:");
                            descriptionBuilder.Append(e1.PrinterInstanceInfo.PortNumber);
                            descriptionBuilder.Append(" Time:");
                            descriptionBuilder.Append(currPrinterJob.CreateDateTime.ToString());

                            currPrintJobInfo.Dispose();
                            currPrintJobInfo = null;
                            currPrinterJob = null;

                            // Same forced collection as the page branch, run once per job.
                            GC.Collect();
                        }
                        break;
                        
                    default:
                        break;
                }

                currIncOEnc = null;
            }
        }

        /// <summary>
        /// Attached by the designer; it has no body.
        /// </summary>
        private void clbHardwareFeatures_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// ItemCheck fires before the item's state changes, so the new state comes from e.NewValue
        /// rather than GetItemChecked; it also fires when the model handler checks items in code.
        /// </summary>
        private void clbHardwareFeatures_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Turn off visual of laminator when there are Laminator features checked.
            string sHardwareFeature = clbHardwareFeatures.Items[e.Index].ToString();

            // Only the laminator item affects layout: unchecking it hides the lamination list and
            // label, and the start branch then skips lamination settings.
            if (sHardwareFeature.Contains(m_sHasLaminator))
            {
                // Lamination list and label visibility follow the laminator check box, regardless
                // of the model.
                lstLamType.Visible = (e.NewValue == CheckState.Checked);
                lblLamType.Visible = (e.NewValue == CheckState.Checked);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer was created inside components, so disposing that container also disposes
            // timer1.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // The base Form then disposes its child controls and the window handle.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpPrintServer = new System.Windows.Forms.GroupBox();
            this.lblPrinterStartedNum = new System.Windows.Forms.Label();
            this.lblNumPort = new System.Windows.Forms.Label();
            this.chkSupportRaw = new System.Windows.Forms.CheckBox();
            this.chkSaveJobsToPrn = new System.Windows.Forms.CheckBox();
            this.lblIpAddress = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.numEmulators = new System.Windows.Forms.NumericUpDown();
            this.lblNumEmulators = new System.Windows.Forms.Label();
            this.btnStartStop = new System.Windows.Forms.Button();
            this.grpPrinterEmulator = new System.Windows.Forms.GroupBox();
            this.lblHardwareFeatures = new System.Windows.Forms.Label();
            this.lblFeedTime = new System.Windows.Forms.Label();
            this.nudFeedTime = new System.Windows.Forms.NumericUpDown();
            this.lblTransferTime = new System.Windows.Forms.Label();
            this.lblPanelPrintTime = new System.Windows.Forms.Label();
            this.lblPercentRemaining = new System.Windows.Forms.Label();
            this.nudTransferTime = new System.Windows.Forms.NumericUpDown();
            this.nudPanelTime = new System.Windows.Forms.NumericUpDown();
            this.nudPercentRemaining = new System.Windows.Forms.NumericUpDown();
            this.clbHardwareFeatures = new System.Windows.Forms.CheckedListBox();
            this.chkSavePagesToJpg = new System.Windows.Forms.CheckBox();
            this.lblLamType = new System.Windows.Forms.Label();
            this.lblFilmType = new System.Windows.Forms.Label();
            this.lstLamType = new System.Windows.Forms.ListBox();
            this.lstFilmType = new System.Windows.Forms.ListBox();
            this.lblPrinterType = new System.Windows.Forms.Label();
            this.lblRibbonType = new System.Windows.Forms.Label();
            this.lstRibbonType = new System.Windows.Forms.ListBox();
            this.lstPrinterType = new System.Windows.Forms.ListBox();
            this.picFront = new System.Windows.Forms.PictureBox();
            this.picBack = new System.Windows.Forms.PictureBox();
            this.lblFront = new System.Windows.Forms.Label();
            this.lblBack = new System.Windows.Forms.Label();
            this.lstPagesSeen = new System.Windows.Forms.ListBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            
            this.grpPrintServer.SuspendLayout();
            
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEmulators)).BeginInit();
            
            this.grpPrinterEmulator.SuspendLayout();
           
            ((System.ComponentModel.ISupportInitialize)(this.nudFeedTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTransferTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPanelTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercentRemaining)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFront)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBack)).BeginInit();
            
            this.SuspendLayout();
           
            // 
            // grpPrintServer
            // 
            this.grpPrintServer.Controls.Add(this.lblPrinterStartedNum);
            this.grpPrintServer.Controls.Add(this.lblNumPort);
            this.grpPrintServer.Controls.Add(this.chkSupportRaw);
            this.grpPrintServer.Controls.Add(this.chkSaveJobsToPrn);
            this.grpPrintServer.Controls.Add(this.lblIpAddress);
            this.grpPrintServer.Controls.Add(this.numPort);
            this.grpPrintServer.Location = new System.Drawing.Point(12, 302);
            this.grpPrintServer.Name = "grpPrintServer";
            this.grpPrintServer.Size = new System.Drawing.Size(213, 344);
            this.grpPrintServer.TabIndex = 0;
            this.grpPrintServer.TabStop = false;
            this.grpPrintServer.Text = "Print Server Options";
            // 
            // lblPrinterStartedNum
            // 
            this.lblPrinterStartedNum.AutoSize = true;
            this.lblPrinterStartedNum.Location = new System.Drawing.Point(20, 305);
            this.lblPrinterStartedNum.Name = "lblPrinterStartedNum";
            this.lblPrinterStartedNum.Size = new System.Drawing.Size(112, 17);
            this.lblPrinterStartedNum.TabIndex = 4;
            this.lblPrinterStartedNum.Text = "# Printer Started";
            // 
            // lblNumPort
            // 
            this.lblNumPort.AutoSize = true;
            this.lblNumPort.Location = new System.Drawing.Point(20, 30);
            this.lblNumPort.Name = "lblNumPort";
            this.lblNumPort.Size = new System.Drawing.Size(136, 17);
            this.lblNumPort.TabIndex = 3;
            this.lblNumPort.Text = "TCP/IP Port To Start";
            // 
            // chkSupportRaw
            // 
            this.chkSupportRaw.AutoSize = true;
            this.chkSupportRaw.Location = new System.Drawing.Point(20, 159);
            this.chkSupportRaw.Name = "chkSupportRaw";
            this.chkSupportRaw.Size = new System.Drawing.Size(146, 21);
            this.chkSupportRaw.TabIndex = 2;
            this.chkSupportRaw.Text = "Support RAW Port";
            this.chkSupportRaw.UseVisualStyleBackColor = true;
            // 
            // chkSaveJobsToPrn
            // 
            this.chkSaveJobsToPrn.AutoSize = true;
            this.chkSaveJobsToPrn.Location = new System.Drawing.Point(20, 109);
            this.chkSaveJobsToPrn.Name = "chkSaveJobsToPrn";
            this.chkSaveJobsToPrn.Size = new System.Drawing.Size(149, 21);
            this.chkSaveJobsToPrn.TabIndex = 1;
            this.chkSaveJobsToPrn.Text = "Save Jobs As PRN";
            this.chkSaveJobsToPrn.UseVisualStyleBackColor = true;
            // 
            // lblIpAddress
            // 
            this.lblIpAddress.AutoSize = true;
            this.lblIpAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIpAddress.Location = new System.Drawing.Point(4, 248);
            this.lblIpAddress.Name = "lblIpAddress";
            this.lblIpAddress.Size = new System.Drawing.Size(108, 25);
            this.lblIpAddress.TabIndex = 1;
            this.lblIpAddress.Text = "IP Address";
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(20, 53);
            this.numPort.Maximum = new decimal(new int[] {
            9100,
            0,
            0,
            0});
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(120, 22);
            this.numPort.TabIndex = 0;
            this.numPort.Value = new decimal(new int[] {
            5400,
            0,
            0,
            0});
            // 
            // numEmulators
            // 
            this.numEmulators.Location = new System.Drawing.Point(16, 98);
            this.numEmulators.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numEmulators.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numEmulators.Name = "numEmulators";
            this.numEmulators.Size = new System.Drawing.Size(120, 22);
            this.numEmulators.TabIndex = 2;
            this.numEmulators.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblNumEmulators
            // 
            this.lblNumEmulators.AutoSize = true;
            this.lblNumEmulators.Location = new System.Drawing.Point(16, 75);
            this.lblNumEmulators.Name = "lblNumEmulators";
            this.lblNumEmulators.Size = new System.Drawing.Size(144, 17);
            this.lblNumEmulators.TabIndex = 3;
            this.lblNumEmulators.Text = "Number Of Emulators";
            // 
            // btnStartStop
            // 
            this.btnStartStop.Location = new System.Drawing.Point(16, 184);
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.Size = new System.Drawing.Size(136, 36);
            this.btnStartStop.TabIndex = 4;
            this.btnStartStop.Text = "Start Emulating";
            this.btnStartStop.UseVisualStyleBackColor = true;
            this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
            // 
            // grpPrinterEmulator
            // 
            this.grpPrinterEmulator.Controls.Add(this.lblHardwareFeatures);
            this.grpPrinterEmulator.Controls.Add(this.lblFeedTime);
            this.grpPrinterEmulator.Controls.Add(this.nudFeedTime);
            this.grpPrinterEmulator.Controls.Add(this.lblTransferTime);
            this.grpPrinterEmulator.Controls.Add(this.lblPanelPrintTime);
            this.grpPrinterEmulator.Controls.Add(this.lblPercentRemaining);
            this.grpPrinterEmulator.Controls.Add(this.nudTransferTime);
            this.grpPrinterEmulator.Controls.Add(this.nudPanelTime);
            this.grpPrinterEmulator.Controls.Add(this.nudPercentRemaining);
            this.grpPrinterEmulator.Controls.Add(this.clbHardwareFeatures);
            this.grpPrinterEmulator.Controls.Add(this.chkSavePagesToJpg);
            this.grpPrinterEmulator.Controls.Add(this.lblLamType);
            this.grpPrinterEmulator.Controls.Add(this.lblFilmType);
            this.grpPrinterEmulator.Controls.Add(this.lstLamType);
            this.grpPrinterEmulator.Controls.Add(this.lstFilmType);
            this.grpPrinterEmulator.Controls.Add(this.lblPrinterType);
            this.grpPrinterEmulator.Controls.Add(this.lblRibbonType);
            this.grpPrinterEmulator.Controls.Add(this.lstRibbonType);
            this.grpPrinterEmulator.Controls.Add(this.lstPrinterType);
            this.grpPrinterEmulator.Location = new System.Drawing.Point(241, 28);
            this.grpPrinterEmulator.Name = "grpPrinterEmulator";
            this.grpPrinterEmulator.Size = new System.Drawing.Size(620, 618);
            this.grpPrinterEmulator.TabIndex = 5;
            this.grpPrinterEmulator.TabStop = false;
            this.grpPrinterEmulator.Text = "Printer Emulator Options";
            // 
            // lblHardwareFeatures
            // 
            this.lblHardwareFeatures.AutoSize = true;
            this.lblHardwareFeatures.Location = new System.Drawing.Point(403, 17);
            this.lblHardwareFeatures.Name = "lblHardwareFeatures";
            this.lblHardwareFeatures.Size = new System.Drawing.Size(129, 17);
            this.lblHardwareFeatures.TabIndex = 22;
            this.lblHardwareFeatures.Text = "Hardware Features";
            // 
            // lblFeedTime
            // 
            this.lblFeedTime.AutoSize = true;
            this.lblFeedTime.Location = new System.Drawing.Point(421, 556);
            this.lblFeedTime.Name = "lblFeedTime";
            this.lblFeedTime.Size = new System.Drawing.Size(111, 17);
            this.lblFeedTime.TabIndex = 21;
            this.lblFeedTime.Text = "Feed Time (sec)";
            // 
            // nudFeedTime
            // 
            this.nudFeedTime.Location = new System.Drawing.Point(421, 579);
            this.nudFeedTime.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nudFeedTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudFeedTime.Name = "nudFeedTime";
            this.nudFeedTime.Size = new System.Drawing.Size(120, 22);
            this.nudFeedTime.TabIndex = 20;
            this.nudFeedTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblTransferTime
            // 
            this.lblTransferTime.AutoSize = true;
            this.lblTransferTime.Location = new System.Drawing.Point(421, 498);
            this.lblTransferTime.Name = "lblTransferTime";
            this.lblTransferTime.Size = new System.Drawing.Size(97, 17);
            this.lblTransferTime.TabIndex = 19;
            this.lblTransferTime.Text = "Transfer Time";
            // 
            // lblPanelPrintTime
            // 
            this.lblPanelPrintTime.AutoSize = true;
            this.lblPanelPrintTime.Location = new System.Drawing.Point(421, 441);
            this.lblPanelPrintTime.Name = "lblPanelPrintTime";
            this.lblPanelPrintTime.Size = new System.Drawing.Size(148, 17);
            this.lblPanelPrintTime.TabIndex = 18;
            this.lblPanelPrintTime.Text = "Panel Print Time (sec)";
            // 
            // lblPercentRemaining
            // 
            this.lblPercentRemaining.AutoSize = true;
            this.lblPercentRemaining.Location = new System.Drawing.Point(421, 371);
            this.lblPercentRemaining.Name = "lblPercentRemaining";
            this.lblPercentRemaining.Size = new System.Drawing.Size(128, 17);
            this.lblPercentRemaining.TabIndex = 17;
            this.lblPercentRemaining.Text = "Percent Remaining";
            // 
            // nudTransferTime
            // 
            this.nudTransferTime.Location = new System.Drawing.Point(421, 521);
            this.nudTransferTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTransferTime.Name = "nudTransferTime";
            this.nudTransferTime.Size = new System.Drawing.Size(120, 22);
            this.nudTransferTime.TabIndex = 16;
            this.nudTransferTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // nudPanelTime
            // 
            this.nudPanelTime.Location = new System.Drawing.Point(421, 464);
            this.nudPanelTime.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudPanelTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudPanelTime.Name = "nudPanelTime";
            this.nudPanelTime.Size = new System.Drawing.Size(120, 22);
            this.nudPanelTime.TabIndex = 15;
            this.nudPanelTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // nudPercentRemaining
            // 
            this.nudPercentRemaining.Location = new System.Drawing.Point(421, 394);
            this.nudPercentRemaining.Name = "nudPercentRemaining";
            this.nudPercentRemaining.Size = new System.Drawing.Size(120, 22);
            this.nudPercentRemaining.TabIndex = 14;
            this.nudPercentRemaining.Value = new decimal(new int[] {
            45,
            0,
            0,
            0});
            // 
            // clbHardwareFeatures
            // 
            this.clbHardwareFeatures.FormattingEnabled = true;
            this.clbHardwareFeatures.Location = new System.Drawing.Point(403, 40);
            this.clbHardwareFeatures.Name = "clbHardwareFeatures";
            this.clbHardwareFeatures.Size = new System.Drawing.Size(192, 310);
            this.clbHardwareFeatures.TabIndex = 13;
            this.clbHardwareFeatures.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbHardwareFeatures_ItemCheck);
            this.clbHardwareFeatures.SelectedIndexChanged += new System.EventHandler(this.clbHardwareFeatures_SelectedIndexChanged);
            // 
            // chkSavePagesToJpg
            // 
            this.chkSavePagesToJpg.AutoSize = true;
            this.chkSavePagesToJpg.Location = new System.Drawing.Point(12, 522);
            this.chkSavePagesToJpg.Name = "chkSavePagesToJpg";
            this.chkSavePagesToJpg.Size = new System.Drawing.Size(157, 21);
            this.chkSavePagesToJpg.TabIndex = 8;
            this.chkSavePagesToJpg.Text = "Save Pages As JPG";
            this.chkSavePagesToJpg.UseVisualStyleBackColor = true;
            // 
            // lblLamType
            // 
            this.lblLamType.AutoSize = true;
            this.lblLamType.Location = new System.Drawing.Point(12, 394);
            this.lblLamType.Name = "lblLamType";
            this.lblLamType.Size = new System.Drawing.Size(125, 17);
            this.lblLamType.TabIndex = 7;
            this.lblLamType.Text = "Lam Material Type";
            // 
            // lblFilmType
            // 
            this.lblFilmType.AutoSize = true;
            this.lblFilmType.Location = new System.Drawing.Point(12, 274);
            this.lblFilmType.Name = "lblFilmType";
            this.lblFilmType.Size = new System.Drawing.Size(69, 17);
            this.lblFilmType.TabIndex = 6;
            this.lblFilmType.Text = "Film Type";
            // 
            // lstLamType
            // 
            this.lstLamType.FormattingEnabled = true;
            this.lstLamType.ItemHeight = 16;
            this.lstLamType.Location = new System.Drawing.Point(12, 417);
            this.lstLamType.Name = "lstLamType";
            this.lstLamType.Size = new System.Drawing.Size(367, 84);
            this.lstLamType.TabIndex = 5;
            // 
            // lstFilmType
            // 
            this.lstFilmType.FormattingEnabled = true;
            this.lstFilmType.ItemHeight = 16;
            this.lstFilmType.Location = new System.Drawing.Point(12, 297);
            this.lstFilmType.Name = "lstFilmType";
            this.lstFilmType.Size = new System.Drawing.Size(367, 84);
            this.lstFilmType.TabIndex = 4;
            // 
            // lblPrinterType
            // 
            this.lblPrinterType.AutoSize = true;
            this.lblPrinterType.Location = new System.Drawing.Point(12, 28);
            this.lblPrinterType.Name = "lblPrinterType";
            this.lblPrinterType.Size = new System.Drawing.Size(92, 17);
            this.lblPrinterType.TabIndex = 3;
            this.lblPrinterType.Text = "Printer Model";
            // 
            // lblRibbonType
            // 
            this.lblRibbonType.AutoSize = true;
            this.lblRibbonType.Location = new System.Drawing.Point(9, 150);
            this.lblRibbonType.Name = "lblRibbonType";
            this.lblRibbonType.Size = new System.Drawing.Size(89, 17);
            this.lblRibbonType.TabIndex = 2;
            this.lblRibbonType.Text = "Ribbon Type";
            // 
            // lstRibbonType
            // 
            this.lstRibbonType.FormattingEnabled = true;
            this.lstRibbonType.ItemHeight = 16;
            this.lstRibbonType.Location = new System.Drawing.Point(12, 170);
            this.lstRibbonType.Name = "lstRibbonType";
            this.lstRibbonType.Size = new System.Drawing.Size(367, 84);
            this.lstRibbonType.TabIndex = 1;
            // 
            // lstPrinterType
            // 
            this.lstPrinterType.FormattingEnabled = true;
            this.lstPrinterType.ItemHeight = 16;
            this.lstPrinterType.Items.AddRange(new object[] {
            "DTC1000M",
            "DTC1000",
            "DTC4000",
            "DTC4500",
            "C50",
            "DTC1000Me",
            "DTC1250e",
            "DTC4250e",
            "DTC4500e",
            "HDP5000",
            "HDP8500"});
            this.lstPrinterType.Location = new System.Drawing.Point(12, 51);
            this.lstPrinterType.Name = "lstPrinterType";
            this.lstPrinterType.Size = new System.Drawing.Size(367, 84);
            this.lstPrinterType.TabIndex = 0;
            this.lstPrinterType.SelectedIndexChanged += new System.EventHandler(this.lstPrinterType_SelectedIndexChanged);
            // 
            // picFront
            // 
            this.picFront.Location = new System.Drawing.Point(906, 79);
            this.picFront.Name = "picFront";
            this.picFront.Size = new System.Drawing.Size(175, 233);
            this.picFront.TabIndex = 6;
            this.picFront.TabStop = false;
            // 
            // picBack
            // 
            this.picBack.Location = new System.Drawing.Point(906, 347);
            this.picBack.Name = "picBack";
            this.picBack.Size = new System.Drawing.Size(175, 233);
            this.picBack.TabIndex = 7;
            this.picBack.TabStop = false;
            // 
            // lblFront
            // 
            this.lblFront.AutoSize = true;
            this.lblFront.Location = new System.Drawing.Point(906, 47);
            this.lblFront.Name = "lblFront";
            this.lblFront.Size = new System.Drawing.Size(109, 17);
            this.lblFront.TabIndex = 8;
            this.lblFront.Text = "Last Front Seen";
            // 
            // lblBack
            // 
            this.lblBack.AutoSize = true;
            this.lblBack.Location = new System.Drawing.Point(906, 325);
            this.lblBack.Name = "lblBack";
            this.lblBack.Size = new System.Drawing.Size(107, 17);
            this.lblBack.TabIndex = 9;
            this.lblBack.Text = "Last Back Seen";
            // 
            // lstPagesSeen
            // 
            this.lstPagesSeen.FormattingEnabled = true;
            this.lstPagesSeen.ItemHeight = 16;
            this.lstPagesSeen.Location = new System.Drawing.Point(14, 671);
            this.lstPagesSeen.Name = "lstPagesSeen";
            this.lstPagesSeen.Size = new System.Drawing.Size(1066, 132);
            this.lstPagesSeen.TabIndex = 10;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1135, 819);
            this.Controls.Add(this.lstPagesSeen);
            this.Controls.Add(this.lblBack);
            this.Controls.Add(this.lblFront);
            this.Controls.Add(this.picBack);
            this.Controls.Add(this.picFront);
            this.Controls.Add(this.grpPrinterEmulator);
            this.Controls.Add(this.btnStartStop);
            this.Controls.Add(this.lblNumEmulators);
            this.Controls.Add(this.numEmulators);
            this.Controls.Add(this.grpPrintServer);
            this.Name = "Form1";
            this.Text = "Brightline / Garderio Printer Emulator";
            this.grpPrintServer.ResumeLayout(false);
            this.grpPrintServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEmulators)).EndInit();
            this.grpPrinterEmulator.ResumeLayout(false);
            this.grpPrinterEmulator.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudFeedTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTransferTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPanelTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercentRemaining)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFront)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBack)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
