using Garderio.Emulators.PrintJobDataParsers;
using System;
using System.Collections;
using System.Threading;

//The page queue object is a class that holds pages for you.  It manages the page queue, 
//and runs the polling loop that processes the page's data and simulates the printing process.
//It is instantiated directly as an instance, and does not use a class factory.
namespace Garderio.Emulators.PrinterEmulators
{
	internal class CPageQueue : IPageQueueInternal, IPageQueuePublic, IPageQueuePrivate, IDisposable
	{
		#region Private Members
		//A simple number that holds just a count of the number of jobs that have been started.
		private uint m_numberStarted;

		//The page queue
		private Queue m_notSyncedPageQueue;
		private Queue m_syncedPageQueue;

		//The page that is currently being printed.
		private Garderio.Emulators.PrintJobDataParsers.IParallelPrinterPagePublic m_activePrintingPage;

		//This is a back reference to the printer engine.  The Page queue does need this reference
		//because it has to use a couple of services of the printer engine, mostly around firing events.
		private IPrinterEmulatorPrivate m_printerEngine;

		//Signal used to notify the thread polling loop that a page has been added to the queue.
		private AutoResetEvent m_pageInQueueSignal;
		//Flag used by the thread loop to know when to quit.
		private bool m_keepGoing;
		//Signal used by the thread loop to tell that it has finished.
		private AutoResetEvent m_threadDoneSignal;
		#endregion

		#region "Construction/Destruction"
		public CPageQueue(IPrinterEmulatorInternal printerEngine)
		{
			//Create our queue
			m_notSyncedPageQueue = new Queue();
			m_syncedPageQueue = Queue.Synchronized(m_notSyncedPageQueue);
			m_syncedPageQueue.Clear();

			//Store the back reference.
			m_printerEngine = printerEngine;

		    m_threadDoneSignal = new AutoResetEvent(false);
		   
			m_pageInQueueSignal = new AutoResetEvent(false);
		}

#region IDisposable

        #region IDisposable Pattern

        private bool is_disposed = false;

        ~CPageQueue()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing">True if disposing, False if finalizing.</param>
        public void Dispose(bool disposing)
        {
            if (!is_disposed)
            {
                if (disposing)
                {
                    // Dispose managed objects.
                    DisposeManagedObjects();
                }

                // Dispose unmanaged objects.
                DisposeUnmanagedObjects();

                is_disposed = true;
            }
        }

        /// <summary>
        /// Actually dispose the unmanaged resources.
        /// </summary>
        virtual public void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// Actually dispose the managed resources.
        /// </summary>
        virtual public void DisposeManagedObjects()
        {
            if (m_pageInQueueSignal != null)
            {
                m_pageInQueueSignal.Close();
                m_pageInQueueSignal = null;
            }
            if (m_threadDoneSignal != null)
            {
                m_threadDoneSignal.Close();
                m_threadDoneSignal = null;
            }
        }

        #endregion

        /// <summary>
        /// Dispose the object and its resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

#endregion

		#endregion

		#region IPageQueuePublic Interface
		public uint NumberStarted
		{
			get
			{
				return m_numberStarted;
			}
			set
			{
				m_numberStarted = value;
			}
		}

		public int NumberInProcess
		{
			get
			{
				return m_syncedPageQueue.Count;
			}
		}

		public Garderio.Emulators.PrintJobDataParsers.IParallelPrinterPagePublic ActivePrintingPage
		{
			get
			{
				return m_activePrintingPage;
			}
		}

		#endregion

		#region IPageQueuePrivate Interface
		public void AddPage(Garderio.Emulators.PrintJobDataParsers.IParallelPrinterPagePublic printerPage)
		{
			//Make sure it isn't null just as a sanity check.
			if (printerPage != null)
			{
				//Add the page to the queue.
				m_syncedPageQueue.Enqueue(printerPage);

				//Signal the thread to kick start it out of its wait state.
				m_pageInQueueSignal.Set();

				m_numberStarted++;
			}
		}

		public void CancelPages()
		{
		}
		#endregion

		#region IPageQueueInternal Interface
		public void Start()
		{
		}

		public void ThreadStartHandler()
		{
			//Set our thread to keep going
			m_keepGoing = true;

			//Start off on card side 1
			m_printerEngine.CardSide = Garderio.Emulators.PrintJobDataParsers.CardSideType.FrontSide;
	
			//Go into our infinite polling loop.
			MainPollingLoop();

			//Clean up the signal object, letting the GC unmanage it.
			m_pageInQueueSignal.Close();
			m_pageInQueueSignal = null;

			//Set the fact that we are done.
			if (m_threadDoneSignal != null)
				m_threadDoneSignal.Set();
		}

		//Tell the thread to stop
		public virtual void ThreadStop()
		{
			//Tell the poll loop to stop, and wake it if it waits for a page
			m_keepGoing = false;
			m_pageInQueueSignal.Set();

			//Wait for the thread to finish all of its work and tell us that it is done.
			m_threadDoneSignal.WaitOne();

			//Clean up the signal object, letting the GC unmanage it.
			m_threadDoneSignal.Close();
			m_threadDoneSignal = null;
		}
		#endregion

		#region Simulation Methods
		//This is the simulation of the feed time.
		private void SimulateFeeding()
		{
			//Fire that this thingy is feeding.
			m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_FDR_FEEDING));
			PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Feeding Card");

			//Wait the simulated print time.
			Thread.Sleep(m_printerEngine.FeedTime * 1000);
		}

		//This is the simulation of the flip time.
		private void SimulateFlipping()
		{
			//Fire that this thingy is flipping.
			m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_FDR_FLIPPING));
			PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Flipping Card");

			//Wait a simulated feed time.
			Thread.Sleep(500);
		}

		//This function does the simulation of the time that it takes to print a card.
		private void SimulatePrinting()
		{
			//Fire that this thingy is printing.
			m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_PRINTING));

			//Only "process" a panel if there was a panel to process.
			if (m_activePrintingPage.YellowRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 2.
			if (m_activePrintingPage.MagentaRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 3.
			if (m_activePrintingPage.CyanRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 4.
			if (m_activePrintingPage.BlackRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 5.
			if (m_activePrintingPage.FlorescentRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 6.
			if (m_activePrintingPage.InhibitRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 7.
			if (m_activePrintingPage.RewritableRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 8.
			if (m_activePrintingPage.ResinScrambleRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}

			//Next, panel 9.
			if (m_activePrintingPage.OverlayRaster != null)
			{
				//Wait the simulated print time.
				Thread.Sleep(m_printerEngine.PanelPrintTime * 1000);
			}

			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}
		}

		//This function does the simulation of the time that it takes to transfer a card.
		private void SimulateTransfer()
		{
			//Canceled from wait, quit out
			if (m_activePrintingPage.WasCanceled)
			{
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
				return;
			}
			
			//Fire that this thingy is transferring.
			m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_TFR_IN_PROGRESS));

			//Wait the simulated transfer time.
			Thread.Sleep(m_printerEngine.TransferTime * 1000);
		}
		#endregion

		#region The Printing Emulator "Thread" Code
		private void MainPollingLoop()
		{
			//Loop forever until the flag is set to false.
			while(m_keepGoing)
			{
				//Wait for something to show up in the queue.
				m_pageInQueueSignal.WaitOne();
				
				PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Job Started");

				//Process the pages until the page queue is empty.
				while (m_syncedPageQueue.Count != 0)
				{
					PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Page Started, count={0}", m_syncedPageQueue.Count);
					//Save the page off so that the notification methods can use it to 
					//determine if the page is the active page, and know which side response 
					//to send back.
					m_activePrintingPage = (Garderio.Emulators.PrintJobDataParsers.IParallelPrinterPagePublic) m_syncedPageQueue.Dequeue();

					//First thing we do is wait for us to be notified that the Start 
					//of page found the page and we received its side number.  We need
					//to know this side number before we know if we feed or flip.
					m_activePrintingPage.StartPageRxdSignal.WaitOne();

					if (m_printerEngine.CardSide != m_activePrintingPage.SideNumber)
					{
						SimulateFlipping();
					}
					else
					{
						SimulateFeeding();

					}

					//Update the card position.
					m_printerEngine.CardSide = m_activePrintingPage.SideNumber;


					//Now we are going to do the actual simulation of the print.

					//Loop until the page is ended or the page is canceled.
					//This loop waits for 3 seconds each time through the loop; while waiting
					//it counts the raw data received so far.  If the page stays unfinished
					//for 20 tries it is canceled, which stops it hanging forever.
					int bufferIndex = 0;
					int triesLeft = 20;
					while (!m_activePrintingPage.EndPageRxdSignal.WaitOne(3000, false))
					{
						for (; bufferIndex < m_activePrintingPage.RawBuffers.Count; bufferIndex++)
						{
							byte[] buffer = (byte[])m_activePrintingPage.RawBuffers[bufferIndex];
							m_printerEngine.DataProcessor.PrinterJobDataParser.BytesAvailable += buffer.Length;
						}

						triesLeft--;
						if (triesLeft == 0)
							m_activePrintingPage.WasCanceled = true;

						//If the page was canceled then quit out.
						if (m_activePrintingPage.WasCanceled)
							break;

						PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Waited for 3 seconds for end of page");
					}

					//Either the End of Page was received or the page was canceled.
					if (m_activePrintingPage.WasCanceled)
					{
						m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_CANCELLING));
					}
					else
					{
						//Simulate the printing.
						SimulatePrinting();
						SimulateTransfer();
					}

					//Do some logging.
					if (m_keepGoing)
					{
						if (m_activePrintingPage.WasCanceled)
						{
							//Tell us stuff
							PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Page was CANCELED");
						}
						else
						{
							//Fire the event that the page gets printed, but only if the thing was not canceled.
							PrinterEngineTrace.TraceInfo("CPageQueue.MainPollingLoop: Page was ENDED");

							//If the rewr raster is not null that means that the printer was in 
							//clearing mode and printed rewritable panels only.
							if (m_activePrintingPage.RewritableRaster != null)
							{
								m_activePrintingPage.RasterBitmap = ConvertYMCK.CreateBmp( m_activePrintingPage.BytesPerLine
									- m_printerEngine.DataProcessor.PrinterJobDataParser.PrintHeadStartLeft 
									- m_printerEngine.DataProcessor.PrinterJobDataParser.PrintHeadStartRight,
									m_activePrintingPage );
							}
							//There is no Rewritable, print a normal bitmap.
							else if (m_activePrintingPage.YellowRaster != null ||
								m_activePrintingPage.MagentaRaster != null ||
								m_activePrintingPage.CyanRaster != null ||
								m_activePrintingPage.BlackRaster != null ||
								m_activePrintingPage.FlorescentRaster != null ||
								m_activePrintingPage.InhibitRaster != null ||
								m_activePrintingPage.ResinScrambleRaster != null ||
								m_activePrintingPage.OverlayRaster != null)
							{
								m_activePrintingPage.RasterBitmap = ConvertYMCKIF.CreateBmp( m_activePrintingPage.BytesPerLine
									- m_printerEngine.DataProcessor.PrinterJobDataParser.PrintHeadStartLeft 
									- m_printerEngine.DataProcessor.PrinterJobDataParser.PrintHeadStartRight,
									m_activePrintingPage);
							}

							//Fire the event that the page got printed.
							m_printerEngine.FireParallelPrinterPagePrinted( new ParallelPrinterPagePrintedEventArgs(m_activePrintingPage) );
						}
					}

					//Count the rest of the page's raw data.
					for (; bufferIndex < m_activePrintingPage.RawBuffers.Count; bufferIndex++)
					{
						byte[] buffer = (byte[])m_activePrintingPage.RawBuffers[bufferIndex];
						m_printerEngine.DataProcessor.PrinterJobDataParser.BytesAvailable += buffer.Length;
					}

					//Set it to null.
					m_activePrintingPage = null;
				} // Jobs in queue.	

				//The queue is empty, the printer is ready again.
				m_printerEngine.FirePrinterErrorStatusChanged(new BasePrinterEmulator.PrinterErrorStatusChangedEventArgs(GenericPrinterErrorStatusEnum.eSTATUS_READY));
			} // While forever
		}
#endregion
	}
}
