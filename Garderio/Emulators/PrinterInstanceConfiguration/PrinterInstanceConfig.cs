/*
 * Holds the settings of one printer instance in plain fields, with properties that read and write
 * them without any checks. Beyond the interface, it adds a driver version, an instance ID and a
 * printer serial number. An object can be filled through the parameterless constructor and the
 * setters, or through the full constructor for most fields at once.
 */
namespace Garderio.Emulators.PrinterInstanceConfiguration
{
    public class PrinterInstanceConfig : IPrinterInstanceConfig
    {
        byte[] m_devMode;
        string m_driverName;
        string m_driverVersion;
        string m_instanceName;
        string m_portName;
        EmulatorModelType m_printerModel;
        uint m_ribbonTypeID;
        int m_portNumber;
        int m_instanceID;
        string m_printerSerialNumber;

        /// <summary>
        /// The array is stored and returned by reference, so changes a caller makes to its bytes
        /// also change this configuration.
        /// </summary>
        public byte[] DevMode
        {
            get { return m_devMode; }
            set { m_devMode = value; }
        }
        public string DriverName
        {
            get { return m_driverName; }
            set { m_driverName = value; }
        }
        public string DriverVersion
        {
            get { return m_driverVersion; }
            set { m_driverVersion = value; }
        }
        public string InstanceName
        {
            get { return m_instanceName; }
            set { m_instanceName = value; }
        }
        public string PrinterSerialNumber
        {
            get { return m_printerSerialNumber; }
            set { m_printerSerialNumber = value; }
        }

        public uint RibbonTypeID
        {
            get { return m_ribbonTypeID; }
            set { m_ribbonTypeID = value; }
        }
        public string PortName
        {
            get { return m_portName; }
            set { m_portName = value; }
        }
        public int PortNumber
        {
            get { return m_portNumber; }
            set { m_portNumber = value; }
        }
        public int InstanceID
        {
            get { return m_instanceID; }
            set { m_instanceID = value; }
        }
        public EmulatorModelType PrinterModel
        {
            get { return m_printerModel; }
            set { m_printerModel = value; }
        }

        public PrinterInstanceConfig()
        {

        }
        public PrinterInstanceConfig(IPrinterInstanceConfig instance)
        {
        }
        /// <summary>
        /// Sets every field except the port name and the serial number, which stay null until they
        /// are set through their properties.
        /// </summary>
        public PrinterInstanceConfig(int instanceID, string instanceName, string driverName, string driverVersion, EmulatorModelType printerModel, int portNumber, byte ribbonTypeID, byte[] devMode )
        {
            m_instanceID = instanceID;
            m_instanceName = instanceName;
            m_driverName = driverName;
            m_driverVersion = driverVersion;
            m_printerModel = printerModel;
            m_portNumber = portNumber;
            // The byte argument widens into the uint field, so this constructor can only store
            // ribbon IDs from 0 to 255.
            m_ribbonTypeID = ribbonTypeID;
            m_devMode = devMode;
        }
    }

}
