/*
 * Describes a printer's hardware options, firmware, media and supply levels as plain settable
 * properties, and defines the model, platform and card-size enums beside it. PrinterMutualConfig
 * has no logic of its own: each property reads or writes its own field without validation, so
 * every value is kept exactly as given. Its Model uses EmulatorModelType, while
 * GarderioPrinterModelType and GarderioPrinterPlatformType are separate lists that this class does
 * not use.
 */
using System;

namespace Garderio.Emulators.PrinterInstanceConfiguration
{
    /// <summary>
    /// A new object has every Has flag false, the strings and FirmwareVersion null, the IDs and
    /// percentages zero, Model DTC1000M and CardSize CR79, because each of these is the default or
    /// zero member of its type.
    /// </summary>
    public class PrinterMutualConfig
    {
        MediaSize m_cardSize;
        bool m_hasDualInputHopper;
        bool m_hasInputOutputHopper;
        bool m_hasContactEncoder;
        bool m_hasFlipper;
        bool m_hasIClassEncoder;
        bool m_hasLaminator;
        bool m_hasMagEncoder;
        bool m_hasMifareEncoder;
        bool m_hasProxEncoder;
        bool m_hasLaserEngraver;
        bool m_hasLaserEncoder;
        bool m_hasBarcodeReader;
        bool m_hasDualOutputHopper;
        string m_ribbonGenericPartNumber;
        string m_ribbonSecureMarkPartNumber;
        /// <summary>
        /// System.Version compares component by component, so 1.10 counts as greater than 1.9,
        /// where a plain string comparison would put them the other way round.
        /// </summary>
        Version m_firmwareVersion;
        string m_ribbonType;
        /// <summary>
        /// This uses the same uint type as RibbonTypeID on the instance configuration, so a value
        /// can be copied between the two without conversion.
        /// </summary>
        uint m_ribbonTypeID;
        EmulatorModelType m_model;
        string m_filmGenericPartNumber;
        string m_filmType;
        uint m_filmTypeID;
        string m_laminationGenericPartNumber;
        string m_laminationType;
        uint m_laminationTypeID;
        /// <summary>
        /// The setters below accept any int, so negative values or values above 100 are stored
        /// unchanged in the three remaining-percent fields.
        /// </summary>
        int m_ribbonRemainingPercent;
        int m_filmRemainingPercent;
        int m_laminationRemainingPercent;
        bool m_secureMarkEnabled;

        /// <summary>
        /// HasDualInputHopper and HasInputOutputHopper are separate flags, and nothing here stops
        /// both of them from being true at once.
        /// </summary>
        public bool HasDualInputHopper
        {
            get { return m_hasDualInputHopper; }
            set { m_hasDualInputHopper = value; }
        }
        public bool HasInputOutputHopper
        {
            get { return m_hasInputOutputHopper; }
            set { m_hasInputOutputHopper = value; }
        }
        public bool HasContactEncoder
        {
            get { return m_hasContactEncoder; }
            set { m_hasContactEncoder = value; }
        }
        public bool HasFlipper
        {
            get { return m_hasFlipper; }
            set { m_hasFlipper = value; }
        }
        public bool HasIClassEncoder
        {
            get { return m_hasIClassEncoder; }
            set { m_hasIClassEncoder = value; }
        }
        public bool HasLaminator
        {
            get { return m_hasLaminator; }
            set { m_hasLaminator = value; }
        }
        public bool HasMagEncoder
        {
            get { return m_hasMagEncoder; }
            set { m_hasMagEncoder = value; }
        }
        public bool HasMifareEncoder
        {
            get { return m_hasMifareEncoder; }
            set { m_hasMifareEncoder = value; }
        }
        public bool HasProxEncoder
        {
            get { return m_hasProxEncoder; }
            set { m_hasProxEncoder = value; }
        }
        public bool HasLaserEngraver
        {
            get { return m_hasLaserEngraver; }
            set { m_hasLaserEngraver = value; }
        }
        public bool HasLaserEncoder
        {
            get { return m_hasLaserEncoder; }
            set { m_hasLaserEncoder = value; }
        }
        public bool HasBarcodeReader
        {
            get { return m_hasBarcodeReader; }
            set { m_hasBarcodeReader = value; }
        }
        public bool HasDualOutputHopper
        {
            get { return m_hasDualOutputHopper; }
            set { m_hasDualOutputHopper = value; }
        }
        public string RibbonGenericPartNumber
        {
            get { return m_ribbonGenericPartNumber; }
            set { m_ribbonGenericPartNumber = value; }
        }
        public string RibbonSecureMarkPartNumber
        {
            get { return m_ribbonSecureMarkPartNumber; }
            set { m_ribbonSecureMarkPartNumber = value; }
        }
        public string RibbonType
        {
            get { return m_ribbonType; }
            set { m_ribbonType = value; }
        }
        public uint RibbonTypeID
        {
            get { return m_ribbonTypeID; }
            set { m_ribbonTypeID = value; }
        }
        public string FilmGenericPartNumber
        {
            get { return m_filmGenericPartNumber; }
            set { m_filmGenericPartNumber = value; }
        }
        public string FilmType
        {
            get { return m_filmType; }
            set { m_filmType = value; }
        }
        public uint FilmTypeID
        {
            get { return m_filmTypeID; }
            set { m_filmTypeID = value; }
        }
        public string LaminationGenericPartNumber
        {
            get { return m_laminationGenericPartNumber; }
            set { m_laminationGenericPartNumber = value; }
        }
        public string LaminationType
        {
            get { return m_laminationType; }
            set { m_laminationType = value; }
        }
        public uint LaminationTypeID
        {
            get { return m_laminationTypeID; }
            set { m_laminationTypeID = value; }
        }
        public MediaSize CardSize
        {
            get { return m_cardSize; }
            set { m_cardSize = value; }
        }
        public EmulatorModelType Model
        {
            get { return m_model; }
            set { m_model = value; }
        }
        public Version FirmwareVersion
        {
            get { return m_firmwareVersion; }
            set { m_firmwareVersion = value; }
        }
        /// <summary>
        /// This flag is independent of RibbonSecureMarkPartNumber, and setting one of them leaves
        /// the other unchanged.
        /// </summary>
        public bool SecureMarkEnabled
        {
            get { return m_secureMarkEnabled; }
            set { m_secureMarkEnabled = value; }
        }
        public int RibbonRemainingPercent
        {
            get { return m_ribbonRemainingPercent; }
            set { m_ribbonRemainingPercent = value; }
        }
        public int FilmRemainingPercent
        {
            get { return m_filmRemainingPercent; }
            set { m_filmRemainingPercent = value; }
        }
        public int LaminationRemainingPercent
        {
            get { return m_laminationRemainingPercent; }
            set { m_laminationRemainingPercent = value; }
        }
    }

    /// <summary>
    /// Members that share a name with EmulatorModelType have different numbers, so a cast changes
    /// the model. For example, HDP5000 is 4 here, and casting 4 to EmulatorModelType yields C50,
    /// whose value is 4 there; DTC1000 is 7 here but 1 there. Converting by name keeps the model
    /// for names that exist in both enums.
    /// </summary>
    public enum GarderioPrinterModelType
    {
        DTC400,
        DTC550,
        HDP600,
        HDP600_CR100,
        HDP5000,
        HDPii,
        FCP2020,
        DTC1000,
        DTC4000,
        DTC4500,
        C30e,
        M30,
        HDP8500,
        HDPiiplus
    }

    /// <summary>
    /// None is the zero member, so an unset field of this type reads as None, and DTC400 is 1 here
    /// although it is 0 in GarderioPrinterModelType.
    /// </summary>
    public enum GarderioPrinterPlatformType
    {
        None,
        DTC400,
        DTC550,
        HDP100,
        HDP600,
        HDP600_CR100,
        Armstrong,
        Neo
    }

    /// <summary>
    /// CR79 is the zero member, which makes it the card size of a new PrinterMutualConfig until
    /// CardSize is set.
    /// </summary>
    public enum MediaSize
    {
        CR79,
        CR80,
        CR100,
        CUSTOM
    };

}
