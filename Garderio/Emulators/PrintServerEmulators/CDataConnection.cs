using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

using Garderio.Emulators.CommunicationsPipe;

namespace Garderio.Emulators.PrintServerEmulators
{
    public class CDataConnection : IDataConnectionInternal, IDisposable
    {
        // maximum time the data thread will wait to exit gracefully
        private const int STOP_TIMEOUT = 5; // seconds

        // identifiers and supporting values
        private Thread m_thread;

        // Implementation of Idisposable pattern (taken from .NET 2003 documentation)
        private bool m_isDisposed = false;

        // session identifier sent to the port monitor during initialization
        private ushort m_sessionId;

        public enum DataPathStateType
        {
            Idle,
            SendingInitSequence,
            TransparentMode,
            TransparentWithKA,
            Disconnected,
        }
        DataPathStateType m_dataPathCommunicationState = DataPathStateType.Idle;
        public enum DataPathCommandType : byte
        {
            NONE,
            TRANS_MODE,
            SESSION_IDENTIFIER
        }

        IAsyncResult m_readAsyncResult = null;
        IAsyncResult m_writeAsyncResult = null;

        IPrintServerSessionPrivate m_clientSession;
        ICommandConnectionPrivate m_commandConnection;
        IPrintServerPrivate m_printServer;
        TcpClient m_tcpClient;
        NetworkStream m_tcpStream;

        // boolean indicated whether main loop should keep going
        bool m_keepGoing = false;

        // rx buffer
        byte[] m_rxBuffer;

        // last nibble Tx on port  monitor path - this is stored in the socket as for many
        // emulator/status checks the data path is required to return exact nibble responses
        // bytes from ALP non-ALP command byte send / response when the printer is not idle
        // e.g. ENQ : 53
        byte[] m_lastNibbleExchangeResponse;

        // queue of data received from the port monitor
        Queue m_notSyncedQueue;
        Queue m_SyncedQueue;

        // The name of the thread
        string m_threadName;

        // The name of the connection end point
        string m_endPointName;

        // set by thread at end of main loop (thread will terminate)
        AutoResetEvent m_threadDoneSignal;

        // set by read complete callback
        AutoResetEvent m_readCompleteSignal;

        //can use BeginRead by the first instance of the dataConnection
        //but cannot use BeginRead until the other one is reset it
        ManualResetEvent m_canUseBeginReadSignal;

        // set by write complete callback
        AutoResetEvent m_writeCompleteSignal;

        // cannot write the Synchronous and synchronous writes at the same time
        ManualResetEvent m_canUseBeginWriteSignal;

        // read of 0 bytes indicate that the stream has been disconnected if
        // this signal is set
        AutoResetEvent m_zeroBytesWereReadSignal;

        // indicates that keep alive packets such as GetPortStatus and GetPrintServerStatus
        // are possible - we must prevent these packets from occurring prior to
        // completion of the Session ID Identifier and transparent Mode packets
        ManualResetEvent m_keepAlivesStartedSignal;


        // -----------------------------------------
        // Events
        public event DataPathConnectedEventHandler Connected;
        private void FireDataPathConnected(DataPathConnectedEventArgs e)
        {
            if (Connected != null)
            {
                Connected(this, e);
            }
        }


        public event DataPathDisconnectedEventHandler Disconnected;
        private void FireDataPathDisconnected(DataPathDisconnectedEventArgs e)
        {
            if (Disconnected != null)
            {
                Disconnected(this, e);
            }
        }


        public event DataBufferFromPrintServerEventHandler PacketRxd;
        private void FireDataBufferFromPrintServer(DataBufferFromPrintServerEventArgs e)
        {
            if (PacketRxd != null)
            {
                PacketRxd(this, e);
            }
        }

        public virtual void DataPacketToPrintServerEventHandler(object sender, DataBufferToPrintServerEventArgs dataBufferToPrintServerArgs)
        {
            if ((dataBufferToPrintServerArgs != null) && (dataBufferToPrintServerArgs.Buffer != null))
            {
                m_lastNibbleExchangeResponse = new byte[dataBufferToPrintServerArgs.Buffer.Length];
                dataBufferToPrintServerArgs.Buffer.CopyTo(m_lastNibbleExchangeResponse, 0);
            }
        }

        public void ThreadStartHandler()
        {

            bool OK_TO_READ_WRITE = true;


            if (m_tcpClient != null)
            {
                try
                {
                    // get the NetworkStream to read/write data
                    m_tcpStream = m_tcpClient.GetStream();
                }
                catch (ObjectDisposedException ex)
                {
                    OK_TO_READ_WRITE = false;
                }
                if (OK_TO_READ_WRITE)
                {
                    m_notSyncedQueue = new Queue();
                    m_SyncedQueue = Queue.Synchronized(m_notSyncedQueue);

                    // initialize the rx buffer based on the client buffer size
                    m_rxBuffer = new byte[m_tcpClient.ReceiveBufferSize];

                    m_threadDoneSignal = new AutoResetEvent(false);

                    // start the emulator as we are connected
                    m_keepGoing = true;
                    PrintServerTrace.TraceInfo("CDataConnection.ThreadStartHandler: (Connection Detected to " + m_tcpClient.Client.RemoteEndPoint.ToString() + ") " + ThreadName);

                    // main data interface polling loop
                    PrintServerTrace.TraceInfo("CDataConnection.ThreadStartHandler: starting connection with session id:{0} " + ThreadName, m_sessionId);

                    EndPointName = m_tcpClient.Client.RemoteEndPoint.ToString();
                    MainPollingLoop();



                }
            }
            // indicate to the main loop that the thread has finished
            if (m_threadDoneSignal != null)
            {
                m_threadDoneSignal.Set();
            }
        }

        public void Disconnect()
        {
            m_tcpClient.Client.Disconnect(false);
        }

        public void KeepAlivesStarted()
        {
            m_keepAlivesStartedSignal.Set();
        }
        public void KeepAlivesStopped()
        {
            m_keepAlivesStartedSignal.Reset();
        }

        public ushort SessionId
        {
            get { return m_sessionId; }
        }

        IPrintServerSessionPrivate IDataConnectionPrivate.Session
        {
            get { return m_clientSession; }
            set { m_clientSession = value; }
        }

        ICommandConnectionInternal IDataConnectionPrivate.CommandConnection
        {
            get { return (ICommandConnectionInternal)m_commandConnection; }
            set { m_commandConnection = value; }
        }

        IPrintServerPrivate IDataConnectionPrivate.PrintServer
        {
            get { return m_printServer; }
            set { m_printServer = value; }
        }

        public CDataConnection(TcpClient tcpClient, ushort sessionId)
        {
            m_tcpClient = tcpClient;
            m_sessionId = sessionId;
        }

        private void MainPollingLoop()
        {
            //whenever the main loop starts the communication state should be initialise idle
            m_dataPathCommunicationState = DataPathStateType.Idle;

            // events
            m_readCompleteSignal = new AutoResetEvent(false);
            m_writeCompleteSignal = new AutoResetEvent(false);
            m_canUseBeginReadSignal = new ManualResetEvent(true); //intial state is signaled
            m_canUseBeginWriteSignal = new ManualResetEvent(true); //intial state is signaled
            m_zeroBytesWereReadSignal = new AutoResetEvent(false);
            m_keepAlivesStartedSignal = new ManualResetEvent(false); //initial state is non-signalled

            // send the session ID and transparent mode packets to the client
            m_dataPathCommunicationState = DataPathStateType.SendingInitSequence;
            SendInitializationSequence();
            m_dataPathCommunicationState = DataPathStateType.TransparentMode;

            // Now fire an event telling the world that the Data Connection has been configured
            // and is accepting data
            FireDataPathConnected(new DataPathConnectedEventArgs(this));

            while (m_tcpClient.Connected && m_keepGoing)
            {
                bool ok_to_process = false;
                if (m_tcpStream != null)
                {
                    if (m_tcpClient.Connected == true)
                    {
                        try
                        {
                            // if there no outstanding reads then begin a new read operation
                            if (m_canUseBeginReadSignal.WaitOne(0, false))
                            {
                                m_readAsyncResult = m_tcpStream.BeginRead(m_rxBuffer, 0, m_rxBuffer.Length, new AsyncCallback(DataPathReadCompleteCallback), m_tcpStream);
                                m_canUseBeginReadSignal.Reset();
                            }
                            // Wait for the callback to complete once keep alives have started,
                            // otherwise disconnect
                            if (m_keepAlivesStartedSignal.WaitOne(new TimeSpan(0, 0, 0, 20), false))
                                ok_to_process = m_readCompleteSignal.WaitOne();
                            else
                            {
                                Disconnect();
                                m_dataPathCommunicationState = DataPathStateType.Disconnected;

                            }

                            if (ok_to_process == true)
                            {
                                // allow other threads access to begin read
                                m_canUseBeginReadSignal.Set();

                                // if 0 bytes were read then we should end the connection
                                if (m_zeroBytesWereReadSignal.WaitOne(0, false))
                                {
                                    PrintServerTrace.TraceInfo("CDataConnection.ReadPortMonitorPacket: 0 bytes read indicates disconnection " + ThreadName);
                                    m_dataPathCommunicationState = DataPathStateType.Disconnected;
                                }
                                // if not then process the message (hence synchronous)
                                else if (m_keepGoing && (m_SyncedQueue.Count != 0))
                                {
                                    //the queue has to be emptied due to delay debugging
                                    while (m_SyncedQueue.Count != 0)
                                    {
                                        byte[] queueBuffer;
                                        queueBuffer = (byte[])m_SyncedQueue.Dequeue();

                                        m_printServer.FireDataPacketFromPortMonitor(new DataPacketFromPortMonitorEventArgs(queueBuffer));
                                        FireDataBufferFromPrintServer(new DataBufferFromPrintServerEventArgs(queueBuffer));
                                    }
                                }

                            }
                        }
                        catch (System.IO.IOException ex)
                        {
                            PrintServerTrace.TraceInfo("CDataConnection.ReadPortMonitorPacket: IOException={0} " + ThreadName, ex.Message);
                            m_dataPathCommunicationState = DataPathStateType.Disconnected;
                        }

                    }
                }               

                // if the state has been set to disconnected , we should quit the polling loop
                if (m_dataPathCommunicationState == DataPathStateType.Disconnected)
                {
                    break;
                }

            }
            
            // lastly we need to notify the emulator that the main polling loop is exiting
            try
            {
                if ((!m_canUseBeginReadSignal.WaitOne(0, false)) && (m_readAsyncResult != null))
                {
                    PrintServerTrace.TraceInfo("CDataConnection.MainPollingLoop: ENDING A OUTSTANDING READ ON THE STREAM " + ThreadName);
                    m_readCompleteSignal.WaitOne(); // the read callback ends the read
                    m_canUseBeginReadSignal.Set();
                }

                //also have to deal with reset of an outstanding write while disconnecting
                if ((!m_canUseBeginWriteSignal.WaitOne(0, false)) && (m_writeAsyncResult != null))
                {
                    PrintServerTrace.TraceInfo("CDataConnection.MainPollingLoop: ENDING A OUTSTANDING WRITE ON THE STREAM " + ThreadName);
                    m_tcpStream.EndWrite(m_writeAsyncResult);
                    m_canUseBeginWriteSignal.Set();
                }
            }
            catch (System.IO.IOException e)
            {
                PrintServerTrace.TraceInfo("CDataConnection.MainPollingLoop: IOException={0} " + ThreadName, e.Message);
            }

            FireDataPathDisconnected(new DataPathDisconnectedEventArgs(this));

            
        }



        public void Start(Thread thread)
        {
            m_thread = thread;
        }

        public void Stop()
        {
            m_keepGoing = false;
            if (m_threadDoneSignal != null)
            {
                m_readCompleteSignal.Set(); // finish the main polling loop quickly
                m_keepAlivesStartedSignal.Set(); // even when it waits for keep alives
                m_threadDoneSignal.WaitOne(); // wait until the thread has finished

                // cleanup
                m_threadDoneSignal.Close();
                m_threadDoneSignal = null;
            }
        }


        // Initialization sequence
        private void SendInitializationSequence()
        {
            SendSessionIdPacket();
            SendTransparentMode();
        }

        public void SendSessionIdPacket()
        {
            byte[] sessionId = new byte[2];
            sessionId[0] = (byte)(m_sessionId >> 8);
            sessionId[1] = (byte)(m_sessionId);

            SendDataPathInitPacket(DataPathCommandType.SESSION_IDENTIFIER, sessionId);
        }

        public void SendTransparentMode()
        {
            byte[] buffer = new byte[0];
            SendDataPathInitPacket(DataPathCommandType.TRANS_MODE, buffer);
        }

        public void SendDataPathInitPacket(DataPathCommandType theDataCommand, byte[] theData)
        {
            //build datagram
            byte[] txNibbleBuffer = new byte[3 + theData.Length];

            //add command type and msb and lsb of buffer length
            txNibbleBuffer[0] = (byte)theDataCommand;
            txNibbleBuffer[1] = (byte)(theData.Length >> 8);
            txNibbleBuffer[2] = (byte)(theData.Length);

            //append data
            for (int i = 0; i < theData.Length; i++)
            {
                txNibbleBuffer[i + 3] = theData[i];
            }

            SendDataPathBuffer(txNibbleBuffer);
        }

        public void DataPathWriteCompleteCallback(IAsyncResult ar)
        {
            if (m_keepGoing)
            {
                try
                {
                    if (ar != null)
                        if (ar.IsCompleted && ar.CompletedSynchronously == true)
                        {
                            m_tcpStream.EndWrite(ar);
                        }
                    m_writeCompleteSignal.Set();
                }
                catch (System.IO.IOException e)
                {
                    PrintServerTrace.TraceInfo("CDataConnection.DataPathWriteCompleteCallback: IOException={0} " + ThreadName, e.Message);
                }
                catch (System.NullReferenceException ex)
                {
                    PrintServerTrace.TraceInfo("CDataConnection.DataPathWriteCompleteCallback: NullReferenceException={0} " + ThreadName, ex.Message);
                }
           }


        }
        public void DataPathReadCompleteCallback(IAsyncResult ar)
        {
            UInt32 bytesRead = 0;

            if (m_keepGoing)
            {
                try
                {
                    //when EndRead is called while disconnected I get a
                    //NULLREference exception - Cathching it gets around theproblem

                    // all we do here is notify the main polling thread we read something
                    if (ar != null)
                        if (ar.IsCompleted)
                        {
                            bytesRead = (UInt32)m_tcpStream.EndRead(ar);
                            byte[] rxPacket = new byte[bytesRead];

                            Array.Copy(m_rxBuffer, rxPacket, (int)bytesRead);
                            m_SyncedQueue.Enqueue(rxPacket);
                        }
                }
                catch (System.IO.IOException e)
                {
                    PrintServerTrace.TraceInfo("CDataConnection.DataPathReadCompleteCallback: IOException={0}", e.Message);
                }
                catch (System.NullReferenceException ex)
                {
                    PrintServerTrace.TraceInfo("CDataConnection.DataPathReadCompleteCallback: NullReferenceException={0}", ex.Message);
                }
            }

            try
            {
                if (bytesRead == 0)
                {
                    if (m_zeroBytesWereReadSignal != null)
                    {
                        m_zeroBytesWereReadSignal.Set();
                    }
                }

                if (m_readCompleteSignal != null)
                {
                    m_readCompleteSignal.Set();
                }
            }
            catch (System.NullReferenceException ex)
            {

                PrintServerTrace.TraceInfo("CommandConnection.CommandPathReadCompleteCallback: NullReferenceException={0} " + ThreadName, ex.Message);
            }
            
        }

        public void SendDataPathBuffer(byte[] theBuffer)
        {
           try
            {
                if (theBuffer != null)
                {
                    if (!(m_canUseBeginWriteSignal.WaitOne(0, false)))
                    {
                        if (m_writeCompleteSignal.WaitOne())
                        {
                            m_canUseBeginWriteSignal.Set();
                        }
                    }    
                
                    if (m_canUseBeginWriteSignal.WaitOne(0, false))
                    {

                        m_writeAsyncResult = m_tcpStream.BeginWrite(theBuffer, 0, theBuffer.Length, new AsyncCallback(DataPathWriteCompleteCallback), m_tcpStream);
                        m_canUseBeginWriteSignal.Reset();
                    }
                    if (m_writeCompleteSignal.WaitOne(new TimeSpan(0, 0, 0, 5), false))
                    {
                        m_canUseBeginWriteSignal.Set();
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                PrintServerTrace.TraceInfo("CDataConnection.SendDataPathBuffer: IOException={0} ", e.Message);
                m_canUseBeginWriteSignal.Set(); // don't lock up the socket.
            }
            catch (System.NullReferenceException ex)
            {
                PrintServerTrace.TraceInfo("CDataConnection.SendDataPathBuffer: NullReferenceException={0} ", ex.Message);
            }
        }

        public Thread ThreadObject
        {
            get { return m_thread; }
            set { m_thread = value; }

        }

        public byte[] LastNibbleExchangeResponse
        {
            get { return m_lastNibbleExchangeResponse; }
            set { m_lastNibbleExchangeResponse = value; }
        }

        public string ThreadName
        {
            get { return m_threadName; }
            set { m_threadName = value; }
        }

        public string EndPointName
        {
            get { return m_endPointName; }
            set { m_endPointName = value; }
        }


        #region IDisposable members



        // Finalizer making sure that object is disposed of in terms of Spec.
        ~CDataConnection()
        {
            Dispose(false);
        }

        /// <summary>
        /// The protected overridable Dispose, method when disposing is true will release both
        /// unmanaged and managed objects. When disposing is false, only the unmanaged objects
        /// are released.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing == true)
                {
                    DisposeManagedObjects();
                }

                DisposeUnmanagedObjects();
            }

            m_isDisposed = true;
        }
        /// <summary>
        /// The implementation of the IDisposable Interface
        /// Dispose can be called multiple times
        /// </summary>
        public void Dispose()
        {
            // Dispose will perform both the dispse of unmanaged and managed objects 
            Dispose(true);

            // This object will not require the finalizer to be called since Dispose has implemented the full disposal process
            GC.SuppressFinalize(this);
        }

        // Dispose of any resources that are unmanaged by the .NET framework eg file handles, DLL wrappers etc
        private void DisposeUnmanagedObjects()
        {
            // dispose of event handles
            if (m_writeCompleteSignal != null)
            {
                m_writeCompleteSignal.Close();
                m_writeCompleteSignal = null;
            }

            if (m_readCompleteSignal != null)
            {
                m_readCompleteSignal.Close();
                m_readCompleteSignal = null;
            }

            if (m_threadDoneSignal != null)
            {
                m_threadDoneSignal.Close();
                m_threadDoneSignal = null;
            }

            if (m_zeroBytesWereReadSignal != null)
            {
                m_zeroBytesWereReadSignal.Close();
                m_zeroBytesWereReadSignal = null;
            }

            if (m_canUseBeginWriteSignal != null)
            {
                m_canUseBeginWriteSignal.Close();
                m_canUseBeginWriteSignal = null;
            }

            if (m_canUseBeginReadSignal != null)
            {
                m_canUseBeginReadSignal.Close();
                m_canUseBeginReadSignal = null;
            }

            if (m_keepAlivesStartedSignal != null)
            {
                m_keepAlivesStartedSignal.Close();
                m_keepAlivesStartedSignal = null;
            }

            if (m_tcpClient != null)
            {
                m_tcpClient.Close();
                m_tcpClient = null;
            }

            if (m_tcpStream != null)
            {
                m_tcpStream.Close();
                m_tcpStream = null;
            }

            if (Connected != null)
            {
                //Disconnect all the events to the Tcp connection
                Delegate[] methods = Connected.GetInvocationList();
                foreach (Delegate method in methods)
                {
                    try
                    {
                        Connected -= (DataPathConnectedEventHandler)method;
                    }
                    catch (Exception ex)
                    {
                        PrintServerTrace.TraceInfo("CDataConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
                    }
                }
                Connected = null;
            }
            if (Disconnected != null)
            {
                //Disconnect all the events to the Tcp connection
                Delegate[] methods = Disconnected.GetInvocationList();
                foreach (Delegate method in methods)
                {
                    try
                    {
                        Disconnected -= (DataPathDisconnectedEventHandler)method;
                    }
                    catch (Exception ex)
                    {
                        PrintServerTrace.TraceInfo("CDataConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
                    }
                }
                Disconnected = null;
            }

            if (PacketRxd != null)
            {
                //Disconnect all the events to the Tcp connection
                Delegate[] methods = PacketRxd.GetInvocationList();
                foreach (Delegate method in methods)
                {
                    try
                    {
                        PacketRxd -= (DataBufferFromPrintServerEventHandler)method;
                    }
                    catch (Exception ex)
                    {
                        PrintServerTrace.TraceInfo("CDataConnection.DisposeUnmanagedObjects: Exception={0} ", ex.Message);
                    }
                }
                PacketRxd = null;
            }
        }


        // Dispose of any resources that implement the dispose pattern eg streams and iregistryHandle
        private void DisposeManagedObjects()
        {

            if (m_rxBuffer != null)
            {
                m_rxBuffer = null;
            }


            // Unregister delegate
            ((IServerPipeDataPipeSide)m_printServer.CommunicationPipe).DataBufferToPrintServer -= new DataBufferToPrintServerEventHandler(DataPacketToPrintServerEventHandler);
        }

        #endregion
    }
}
