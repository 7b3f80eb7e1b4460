/*
 * Builds the read-only printer information for an emulated card printer from two configuration
 * objects. The constructor stores both objects, then branches on the printer model. For each
 * supported model it asks the ribbon, film and lamination convertors, as that model uses them, for
 * a type string for the numeric IDs already held in the mutual config. It then fills matching
 * part-number strings from per-model lookup tables. At run time DeterminePrinterStatus calls
 * DeterminePrinterRibbon, which copies the ribbon ID from the instance config into the mutual
 * config only while CacheValid is false.
 */
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// Sets PrinterInstanceInfo and PrinterMutualConfig, inherited from PrinterInfoSourceBase, in
    /// its constructor, and overrides the base status and ribbon methods. The type strings and part
    /// numbers are fixed at construction, but later calls can still change the ribbon ID.
    /// </summary>
    public class HardPrinterInfoSource : PrinterInfoSourceBase, IPrinterInfoSourcePublic, IPrinterInfoSourcePrivate  
    {
        /// <summary>
        /// Writes all derived values straight into the printerMutualConfig argument. RibbonTypeID,
        /// FilmTypeID and LaminationTypeID must already be set on it, because every lookup below
        /// reads them. Each branch keys on printerModel and on those IDs. An ID with no matching
        /// case leaves that part number as it was before the call. The HDP5000 and HDP8500
        /// lamination tables are the only ones with a default.
        /// </summary>
        public HardPrinterInfoSource(PrinterInstanceConfig printerInstanceConfig, PrinterMutualConfig printerMutualConfig, EmulatorModelType printerModel)
        {
            // The base-class properties are assigned before the switch, so they are set even for a
            // model that has no case below.
            PrinterInstanceInfo = printerInstanceConfig;
            PrinterMutualConfig = printerMutualConfig;

            // Any model value not listed below matches no case and does nothing. RibbonType,
            // FilmType, LaminationType and every part-number field then keep whatever the passed
            // config already held.
            switch (printerModel)
            {
                // HDP5000 is one of only two models, with HDP8500, that fill all three of ribbon,
                // film and lamination.
                case EmulatorModelType.HDP5000:
                    // The type string is whatever the convertor returns for this model and ID. It
                    // is assigned before, and separately from, the part-number switch, so an ID
                    // missing from the switch still gets a type string.
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP5000, printerMutualConfig.RibbonTypeID);
                    // Generic and SecureMark part numbers are set to the same string in every case
                    // of this table and of every other ribbon table in this constructor. Valid IDs
                    // here are 0 to 10, and there is no default.
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "84050";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84050";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "84051";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84051";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "84052";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84052";
                            break;
                        // The numbers do not go up in step with the ID. IDs 0, 1 and 2 give 84050,
                        // 84051 and 84052, but ID 3 jumps to 84056, and ID 4 gives 84060.
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "84056";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84056";
                            break;
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "84060";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84060";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "84061";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84061";
                            break;
                        // IDs 6, 7, 8, 9 and 10 all give the same string, 84057. Several ribbon
                        // IDs can therefore share one part number, and the ID cannot be recovered
                        // from the part number.
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "84057";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84057";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "84057";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84057";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "84057";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84057";
                            break;
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "84057";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84057";
                            break;
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "84057";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84057";
                            break;
                    }

                    // FilmType and FilmGenericPartNumber are set only in the HDP5000 and HDP8500
                    // branches. Other models leave both untouched.
                    printerMutualConfig.FilmType = FilmConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP5000, printerMutualConfig.FilmTypeID);
                    // Film IDs 0, 1 and 2 map to 84053, 84052 and 84067. Any other FilmTypeID
                    // leaves FilmGenericPartNumber unchanged, since there is no default.
                    switch (printerMutualConfig.FilmTypeID)
                    {
                        case 0:
                            printerMutualConfig.FilmGenericPartNumber = "84053";
                            break;
                        case 1:
                            // Film ID 1 gives 84052, the same string that ribbon ID 2 gives above.
                            // Part numbers are not unique across the three tables.
                            printerMutualConfig.FilmGenericPartNumber = "84052";
                            break;
                        case 2:
                            printerMutualConfig.FilmGenericPartNumber = "84067";
                            break;
                    }

                    printerMutualConfig.LaminationType = LaminationConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP5000, printerMutualConfig.LaminationTypeID);
                    // This table, unlike the ribbon and film tables, has a default. Every
                    // LaminationTypeID yields a value: IDs 0 to 5 map to 82615, 82600, 82601,
                    // 82602, 82603 and 82604, and any other ID falls to the default.
                    switch (printerMutualConfig.LaminationTypeID)
                    {
                        case 0:
                            printerMutualConfig.LaminationGenericPartNumber = "82615";
                            break;
                        case 1:
                            printerMutualConfig.LaminationGenericPartNumber = "82600";
                            break;
                        case 2:
                            printerMutualConfig.LaminationGenericPartNumber = "82601";
                            break;
                        case 3:
                            printerMutualConfig.LaminationGenericPartNumber = "82602";
                            break;
                        case 4:
                            printerMutualConfig.LaminationGenericPartNumber = "82603";
                            break;
                        case 5:
                            printerMutualConfig.LaminationGenericPartNumber = "82604";
                            break;
                        // ID 6 sets an empty part number rather than falling through to the
                        // default.
                        case 6:
                            printerMutualConfig.LaminationGenericPartNumber = "";
                            break;
                        // Covers IDs 7 and above. For example, ID 7 gives 82601, the same value as
                        // ID 2.
                        default:
                            printerMutualConfig.LaminationGenericPartNumber = "82601";
                            break;
                    }
                    break;
                // DTC1000M fills only the ribbon fields. Film and lamination fields are left as
                // passed in.
                case EmulatorModelType.DTC1000M:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC1000M, printerMutualConfig.RibbonTypeID);
                    // The cases are listed out of order (4, 2, 1, 0, 3, 5). A switch matches by
                    // value, so order has no effect. ID 0 gives 45102, ID 1 gives 45101 and ID 4
                    // gives 45113. IDs 6 and above have no case and leave the part numbers
                    // unchanged.
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        // ID 5 stores the literal text NONE in both fields, not an empty string.
                        // Code that reads these fields sees a non-empty value here.
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                    }
                    break;
                // DTC1000 uses the same mapping as DTC1000M for IDs 0 to 5 and adds IDs 6 to 10,
                // for eleven IDs in all.
                case EmulatorModelType.DTC1000:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC1000, printerMutualConfig.RibbonTypeID);
                    // This branch differs from DTC1000M only by its extra cases. A ribbon ID of 6
                    // to 10 on DTC1000M matches nothing and keeps the old part number, while on
                    // DTC1000 it gets a value.
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        // ID 6 gives 45100, which on DTC4000 belongs to ID 0. The same part number
                        // sits at different IDs on different models.
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "45110";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45110";
                            break;
                        // IDs 9 and 10 repeat 45114 from ID 7, so three IDs on this model share
                        // one part number.
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    break;
                // DTC4000 has its own ID numbering. It fills ribbon fields only.
                case EmulatorModelType.DTC4000:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC4000, printerMutualConfig.RibbonTypeID);
                    // The IDs are renumbered against the DTC1000 family. Here ID 0 gives 45100,
                    // while DTC1000 ID 0 gives 45102. For example, 45102 sits at ID 5 here, and
                    // NONE moves from ID 5 to ID 10. Valid IDs are 0 to 12.
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        // ID 0 leads a run: IDs 0 to 4 give 45100, 45114, 45110, 45109 and 45112.
                        // Of these, 45109 and 45112 appear in no DTC1000-family table.
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45110";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45110";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45109";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45109";
                            break;
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45112";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45112";
                            break;
                        // IDs 11 and 12 repeat 45114 from ID 1, so three IDs share that value on
                        // this model.
                        case 11:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 12:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    break;
                // DTC4500 fills ribbon and lamination, but not film.
                case EmulatorModelType.DTC4500:    
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC4500, printerMutualConfig.RibbonTypeID);
                    // This follows the DTC4000 table with every ID from 3 upward moved up by one,
                    // because ID 3 is taken by 84050. Traced: 45109 is ID 3 on DTC4000 but ID 4
                    // here, and NONE moves from ID 10 to ID 11. Valid IDs are 0 to 13.
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 11:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45110";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45110";
                            break;
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45109";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45109";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "45112";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45112";
                            break;
                        // ID 3 gives 84050, the same string HDP5000 uses for its ribbon ID 0, and
                        // the only 84xxx value in a DTC table.
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "84050";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84050";
                            break;
                        case 12:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 13:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    
                    printerMutualConfig.LaminationType = LaminationConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC4500, printerMutualConfig.LaminationTypeID);
                    // Only IDs 0 (82601) and 5 (82602) have cases. There is no default, so any
                    // other LaminationTypeID leaves LaminationGenericPartNumber as it was, unlike
                    // the HDP tables.
                    switch (printerMutualConfig.LaminationTypeID)
                    {
                        case 0:
                            printerMutualConfig.LaminationGenericPartNumber = "82601";
                            break;
                        case 5:
                            printerMutualConfig.LaminationGenericPartNumber = "82602";
                            break;

                    }
                    break;
                // DTC1000Me has the same six-entry ribbon table as DTC1000M. Only the model passed
                // to the convertor differs.
                case EmulatorModelType.DTC1000Me:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC1000Me, printerMutualConfig.RibbonTypeID);
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                    }
                    break;
                // C50 matches DTC1000 for IDs 0 to 7 but stops there. IDs 8 to 10, valid on
                // DTC1000, leave the part numbers unchanged here.
                case EmulatorModelType.C50:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.C50, printerMutualConfig.RibbonTypeID);
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    break;
                // DTC1250e has exactly the same ribbon table as DTC1000, IDs 0 to 10.
                case EmulatorModelType.DTC1250e:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC1250e, printerMutualConfig.RibbonTypeID);
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "45110";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45110";
                            break;
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    break;
                // DTC4250e has exactly the same ribbon table as DTC4000, IDs 0 to 12, including
                // the run of three 45114 entries at IDs 1, 11 and 12.
                case EmulatorModelType.DTC4250e:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC4250e, printerMutualConfig.RibbonTypeID);
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45110";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45110";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "45109";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45109";
                            break;
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45112";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45112";
                            break;
                        case 11:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 12:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    break;
                // DTC4500e has the same ribbon table as DTC4500, IDs 0 to 13, including 84050 at
                // ID 3.
                case EmulatorModelType.DTC4500e:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC4500e, printerMutualConfig.RibbonTypeID);
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 10:
                            printerMutualConfig.RibbonGenericPartNumber = "45113";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45113";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "45104";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45104";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "45101";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45101";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "45102";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45102";
                            break;
                        case 9:
                            printerMutualConfig.RibbonGenericPartNumber = "45111";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45111";
                            break;
                        case 11:
                            printerMutualConfig.RibbonGenericPartNumber = "NONE";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "NONE";
                            break;
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "45100";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45100";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "45110";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45110";
                            break;
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "45109";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45109";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "45112";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45112";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "84050";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84050";
                            break;
                        case 12:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                        case 13:
                            printerMutualConfig.RibbonGenericPartNumber = "45114";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "45114";
                            break;
                    }
                    
                    printerMutualConfig.LaminationType = LaminationConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.DTC4500, printerMutualConfig.LaminationTypeID);
                    // This is the same two-entry table as the DTC4500 branch. Only IDs 0 and 5 set
                    // a value, and all other IDs leave the field unchanged.
                    switch (printerMutualConfig.LaminationTypeID)
                    {
                        case 0:
                            printerMutualConfig.LaminationGenericPartNumber = "82601";
                            break;
                        case 5:
                            printerMutualConfig.LaminationGenericPartNumber = "82602";
                            break;

                    }
                    break;
                // HDP8500 fills ribbon, film and lamination, like HDP5000, but with its own ribbon
                // and film numbers.
                case EmulatorModelType.HDP8500:
                    printerMutualConfig.RibbonType = RibbonConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP8500, printerMutualConfig.RibbonTypeID);
                    // The numbers run from 84810 in step with the ID, except for ID 4. ID 4 gives
                    // 84818, and IDs 5 to 8 then give 84814 to 84817. Valid IDs are 0 to 8, and
                    // every ID in this table has its own part number.
                    switch (printerMutualConfig.RibbonTypeID)
                    {
                        case 0:
                            printerMutualConfig.RibbonGenericPartNumber = "84810";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84810";
                            break;
                        case 1:
                            printerMutualConfig.RibbonGenericPartNumber = "84811";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84811";
                            break;
                        case 2:
                            printerMutualConfig.RibbonGenericPartNumber = "84812";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84812";
                            break;
                        case 3:
                            printerMutualConfig.RibbonGenericPartNumber = "84813";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84813";
                            break;
                        case 4:
                            printerMutualConfig.RibbonGenericPartNumber = "84818";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84818";
                            break;
                        case 5:
                            printerMutualConfig.RibbonGenericPartNumber = "84814";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84814";
                            break;
                        case 6:
                            printerMutualConfig.RibbonGenericPartNumber = "84815";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84815";
                            break;
                        case 7:
                            printerMutualConfig.RibbonGenericPartNumber = "84816";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84816";
                            break;
                        case 8:
                            printerMutualConfig.RibbonGenericPartNumber = "84817";
                            printerMutualConfig.RibbonSecureMarkPartNumber = "84817";
                            break;
                    }

                    // Only film IDs 0 (84800) and 1 (84801) are mapped. Any other FilmTypeID
                    // leaves FilmGenericPartNumber unchanged.
                    printerMutualConfig.FilmType = FilmConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP8500, printerMutualConfig.FilmTypeID);
                    switch (printerMutualConfig.FilmTypeID)
                    {
                        case 0:
                            printerMutualConfig.FilmGenericPartNumber = "84800";
                            break;
                        case 1:
                            printerMutualConfig.FilmGenericPartNumber = "84801";
                            break;
                    }

                    printerMutualConfig.LaminationType = LaminationConvertor.ConvertDevmodeUintToDevmodeString(EmulatorModelType.HDP8500, printerMutualConfig.LaminationTypeID);
                    // This has the same values as the HDP5000 lamination table, including the
                    // empty string for ID 6 and the 82601 default for every ID outside 0 to 6.
                    switch (printerMutualConfig.LaminationTypeID)
                    {
                        case 0:
                            printerMutualConfig.LaminationGenericPartNumber = "82615";
                            break;
                        case 1:
                            printerMutualConfig.LaminationGenericPartNumber = "82600";
                            break;
                        case 2:
                            printerMutualConfig.LaminationGenericPartNumber = "82601";
                            break;
                        case 3:
                            printerMutualConfig.LaminationGenericPartNumber = "82602";
                            break;
                        case 4:
                            printerMutualConfig.LaminationGenericPartNumber = "82603";
                            break;
                        case 5:
                            printerMutualConfig.LaminationGenericPartNumber = "82604";
                            break;
                        case 6:
                            printerMutualConfig.LaminationGenericPartNumber = "";
                            break;
                        default:
                            printerMutualConfig.LaminationGenericPartNumber = "82601";
                            break;
                    }
                    break;
            }
        }

        #region Public Methods

        /// <summary>
        /// Refreshes status by running the ribbon step only. No film or lamination state is read
        /// here.
        /// </summary>
        public override void DeterminePrinterStatus()
        {
            DeterminePrinterRibbon();
        }

        /// <summary>
        /// Pulls the current ribbon ID from the per-instance config into the mutual config. It does
        /// not run the converter or part-number lookups the constructor used, so RibbonType and
        /// both ribbon part numbers stay as they were set at construction.
        /// </summary>
        public override void DeterminePrinterRibbon()
        {
            // CacheValid acts as a one-shot guard. After one copy, later calls do nothing until
            // CacheValid is set false again.
            if (CacheValid == false)
            {
                // Overwrites the RibbonTypeID that the constructor read when it chose the part
                // numbers. After this line the ID and the stored part-number strings can describe
                // different ribbons.
                PrinterMutualConfig.RibbonTypeID = PrinterInstanceInfo.RibbonTypeID;
                // Setting the flag here makes the next DeterminePrinterStatus or
                // DeterminePrinterRibbon call skip the copy.
                if (PrinterMutualConfig != null) CacheValid = true;
            }
        }
            
        #endregion

    }
}
