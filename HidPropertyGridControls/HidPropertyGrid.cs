using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace HidPropertyGridControls
{
    /// <summary>
    /// This control is meant to display data that is supplied in a special way because it requires
    /// extra descriptive information that is not supplied by the data itself.  An example of data
    /// is as follow
    /// 
    /// Type,Parameter,Editable by,viewable by,unique name,data type,prompt name,group name,min val,max val, default val, description
    /// PropertyType,General,MDS,WDM,ProductPropertyType,Text,Product Type,Product Definition File,,,,,
    /// Parameter,General,WDM,MDS WDM,JobSubmissionInformation,Boolean,Submit on Save,Job Submission,,,False,If true this product has changed and the file will be sent to the uploader
    /// Parameter,General,WDM,All,ProductDescription,Text,Product Description,Product Definition File,,,,"This field is meant for a more detailed product description.  
    /// Note that this field will/can be preceded by a base product description that will be defined elsewhere",
    /// Choice,AssessmentRating,,,Poor,1,Poor,"This product has difficulty supporting operational needs and results in a significantly increased risk to the Mission, Progarm or Project."
    /// Choice,AssessmentRating,,,Marginal or Fair,2,Marginal or Fair,"This product can mostly support operational needs but generally results in and increased risk to the Mission, Progarm or Project."
    /// Choice,AssessmentRating,,,Acceptable,3,Acceptable,"This product is more than adequate and only requires minor tasking or minimal risk to the Mission, Progarm or Project."
    /// Choice,AssessmentRating,,,Excellent,4,Excellent,"This product fully supports the needs of the Mission, Progarm or Project."
    /// 
    /// There are several properties that can be assigned to each row.  Here is the definition fo the indexes of the order of the fields:
    /// 
    /// 0 - PropertyType, Version, Heading or Comment (Heading and Comment rows are ignored)
    /// 1 - Parameter (means that the row defines a property) or Choice (means that the row defines an entry of a choice table)
    /// 2 - List of users who are allowed to edit the property represented in this row.  Can be letter all is all users can edit it.  Can be a quote-surrounded list of 
    ///     users that are separated by spaces.
    /// 3 - similar to 2 except for viewing rights
    /// 4 - the unique name used when storing this product (must be unique)
    /// 5 - The type of data (integer, float, text, file, choice or Boolean) - Choice indicates that it is a reference into the choice table named in field 8
    /// 6 - Prompt to be displayed in Property Grid Control to display
    /// 7 - Name of category of the property
    /// 8 - minimum value for a number (file mask for a file, choice table name for a choice)
    /// 9 - maximum value fora number (file category for a file)
    /// 10 - default value for the property
    /// 11 - the description that is to be displayed to the user when this property is clicked/displayed (all text up to the end of the line)
    /// 
    /// Note:  For the Type of Choice only field 2 (name of the choice table), 3 (value), 4 (display) and 5 (description) are used.
    /// 
    /// </summary>
    public class HidPropertyGrid : UserControl
    {
        // stored and read from property definitio filea
        private ArrayList m_PropertyDefs;
        private ArrayList m_ChoiceDefs;

        // the proerpties that are being displayed in this control
        private ArrayList m_Properties;

        // values derived from defnition file
            // the version indicated in the definition file
        private int m_iVersion;
            // the type of properties represented here
        private string m_sPropertyType;
        // internally used to keep track of result of intializationt
        private int m_iResult;
        private string m_sCreationError;
        // the user the grid is shown to, whose edit rights apply
        private string m_sUser;

        private System.ComponentModel.IContainer components = null;
        private SplitContainer splitContainer1;
        private DataGridView dgvProperties;
        private TextBox txtDescription;
        private DataGridViewTextBoxColumn Parameter;
        private DataGridViewTextBoxColumn Value;
        private OpenFileDialog ofdSelectFile;

        // this is the external event that is called when a property is changed
        public delegate void PropertyChangedEvent(object sender, PropertyChangedArgs e);
        public event PropertyChangedEvent PropertyChanged;

        public HidPropertyGrid()
        {
            InitializeComponent();
            dgvProperties.Columns[0].HeaderText = "Property";
            dgvProperties.Columns[1].HeaderText = "Value";
            dgvProperties.ScrollBars = ScrollBars.Both;
            dgvProperties.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvProperties.ColumnHeadersDefaultCellStyle.Font = new Font(dgvProperties.ColumnHeadersDefaultCellStyle.Font, FontStyle.Bold);
            dgvProperties.DefaultCellStyle.Font = new Font(dgvProperties.DefaultCellStyle.Font, FontStyle.Bold);
            dgvProperties.ColumnHeadersVisible = false;
            dgvProperties.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            splitContainer1.SplitterDistance = (splitContainer1.Height * 8) / 10;
            this.Visible = false;
        }
        public HidPropertyGrid(string sDefinitionCsvFile)
            : this()
        {
            string sError = "";
            int iReturn = ParseDefinitionFileCsv(sDefinitionCsvFile, ref sError);
            if (iReturn != 0)
            {
                m_iResult = iReturn;
                m_sCreationError = sError;
            }
        }

       /// <summary>
        /// Returns an error indication and the error message if there was one.  This is used for finding out if the definition file was bad
        /// </summary>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public int GetError(ref string sErrorMessage)
        {
            sErrorMessage = m_sCreationError;
            return m_iResult;
        }
        /// <summary>
        /// Loads teh product properties from the specified file and importantly checks that the type in the file is the same type
        /// as what is called for in the definition file
        /// </summary>
        /// <param name="sFilename"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public int LoadProperties(string sFilename, ref string sError)
        {
            // if there was an error at creation, don't do anthing but return the error
            if (m_iResult != 0)
            {
                sError = m_sCreationError;
                return m_iResult;
            }
            // make sure that we have an allocated array to start with
            if (m_Properties == null) m_Properties = new ArrayList();
            else m_Properties.Clear();
            sError = "";
            int iReturn = ParsePropertyFileCsv(sFilename, ref sError);
            return iReturn;
        }

        /// <summary>
        /// Save the product accoring to the definition specifed at init time and the product property file to be created
        /// </summary>
        /// <param name="sFilename"></param>
        /// <param name="bOverwrite"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public int SaveProperties(string sFilename, bool bOverwrite, ref string sError)
        {
            return SavePropertyFileCsv(sFilename, bOverwrite, ref sError);
        }

        public int PropertyCount
        {
            get { if (m_PropertyDefs == null) return 0; else return m_PropertyDefs.Count; }
        }

        public Color SelectionBackground 
        {
            set 
            {
                dgvProperties.DefaultCellStyle.SelectionBackColor = value;
            }
        }

        /// <summary>
        /// Retrieves the unique name and the raw value of the property at the specified position of the definition list
        /// </summary>
        /// <param name="iIndex">The position of the property in the definition file</param>
        /// <param name="sPropertyName">Receives the unique name of the property</param>
        /// <param name="sPropertyValue">Receives the raw value of the property</param>
        /// <returns>0 on success, 1 if there are no definitions, 2 if the index is beyond the last definition</returns>
        public int GetPropertyByIndex(int iIndex, ref string sPropertyName, ref string sPropertyValue)
        {
            if (m_PropertyDefs == null) return 1;
            if (m_PropertyDefs.Count <= iIndex) return 2;
            CPropertyDef propdef = (CPropertyDef)m_PropertyDefs[iIndex];
            sPropertyName = propdef.UniqueName;
            sPropertyValue = GetRawProperty(propdef);
            return 0;
        }

        /// <summary>
        /// This method allows the retrieval of a specific property value by the unique name used to differentiate the properties
        /// </summary>
        /// <param name="sPropertyName">The unique name assigned to the property displayed</param>
        /// <returns></returns>
        public string GetPropertyValue(string sPropertyName)
        {
            foreach (CPropertyDef inpropdef in m_PropertyDefs)
            {
                if (inpropdef.UniqueName == sPropertyName)
                    return GetRawProperty(inpropdef);
            }
            return null;
        }
        /// <summary>
        /// This is used to set (internally) the value of any property held in the dialog.
        /// </summary>
        /// <param name="sPropertyName">The unique name of the property to alter</param>
        /// <param name="sNewValue">The value to set it to (but remember that this value must fit the description
        ///    of the property that is specified withinthe property definition file</param>
        public void SetPropertyValue(string sPropertyName, string sNewValue)
        {
            foreach (CPropertyDef inpropdef in m_PropertyDefs)
            {
                if (inpropdef.UniqueName == sPropertyName)
                {
                    SetRawProperty(inpropdef, sNewValue);
                    string sDisplayValue = PropertyToDisplay(inpropdef, sNewValue);
                    // find the corresponding grid value
                    bool bFoundGridEntry = false;
                    int i;
                    for (i = 0; i < dgvProperties.Rows.Count; i++)
                    {
                        if (dgvProperties.Rows[i].Cells[0].Value.ToString() == inpropdef.Prompt)
                        {
                            bFoundGridEntry = true;
                            break;
                        }
                    }
                    if (bFoundGridEntry)
                        dgvProperties.Rows[i].Cells[1].Value = sDisplayValue;
                    break;
                }
            }
        }

        /// <summary>
        /// Defined the default folder used by this file property control a file dialog.
        /// </summary>
        /// <param name="sPropertyName">The unique property name for the file property to which this assignment is made</param>
        /// <param name="sDefaultFolder">The default folder for the file dialog used (must exist otherwise the standard
        /// default is used)</param>
        public void SetDefaultFolder(string sPropertyName, string sDefaultFolder)
        {
            foreach (CPropertyDef inpropdef in m_PropertyDefs)
            {
                if (inpropdef.UniqueName == sPropertyName)
                {
                    inpropdef.DefaultFolder = sDefaultFolder.Trim();
                    break;
                }
            }
 
        }
        /// <summary>
        /// This method allows the retrieval of a specific property value by the unique name used to differentiate the properties
        /// </summary>
        /// <param name="sPropertyName">The unique name assigned to the property displayed in the definition file</param>
        /// <returns>Returns the raw property value as a double or double.MinValue if the unique name is not found</returns>
        public double GetPropertyValueDouble(string sPropertyName)
        {
            foreach (CPropertyDef inpropdef in m_PropertyDefs)
            {
                if (inpropdef.UniqueName == sPropertyName)
                    return Convert.ToDouble(GetRawProperty(inpropdef));
            }
            return double.MinValue;
        }

        /// <summary>
        /// This method allows the retrieval of a specific property value by the unique name used to differentiate the properties
        /// </summary>
        /// <param name="sPropertyName">The unique name assigned to the property displayed in the definition file</param>
        /// <returns>Returns the raw property value assigned as an integer. Int32.MinValue is returned if the uniqueue property
        /// name is not found</returns>
        public int GetPropertyValueInt(string sPropertyName)
        {
            foreach (CPropertyDef inpropdef in m_PropertyDefs)
            {
                if (inpropdef.UniqueName == sPropertyName)
                    return Convert.ToInt32(GetRawProperty(inpropdef));
            }
            return Int32.MinValue;
        }

        /// <summary>
        /// This method allows retrieval of specific propoerty values that are not in the form of CPropertyDefs.
        /// </summary>
        /// <param name="sPropertyName">The unique property name.</param>
        public string GetPropertyValueSpecial(string sPropertyName)
        {
            foreach (CProperty pr in m_Properties)
            {
                if (sPropertyName == pr.sName)
                    return pr.sValue;
            }
            return null;
        }


        /// <summary>
        /// Makes the control visible and fills in the grid with the parameters as indicated in the parameter
        /// definition file
        /// </summary>
        public void Show(string sUser)
        {
            // create the data grid with all the elements in a two column
            m_sUser = sUser;
            dgvProperties.Rows.Clear();
            if (m_PropertyDefs != null)
            {
                foreach (CPropertyDef propdef in m_PropertyDefs)
                {
                    // if the current user can see this parameter, add it to the listing
                    if (propdef.Viewable(sUser))
                    {
                        dgvProperties.Rows.Add(new DataGridViewRow());
                        int iRow = dgvProperties.RowCount - 1;
                        dgvProperties.Rows[iRow].Cells[0].Value = propdef.Prompt;  // left side is always the prompt
                        string sCurrentValue = GetPropertyDisplayValue(propdef);
                        dgvProperties.Rows[iRow].Cells[1].Value = sCurrentValue;  // right side is value
                        bool bReadOnly = !propdef.Editable(sUser);
                        if (propdef.DataType.ToUpper().Trim() == "CHOICE") bReadOnly = true;
                        if (propdef.DataType.ToUpper().Trim() == "BOOLEAN") bReadOnly = true;
                        dgvProperties.Rows[iRow].Cells[0].ReadOnly = true;
                        dgvProperties.Rows[iRow].Cells[1].ReadOnly = bReadOnly;
                        dgvProperties.Rows[iRow].Tag = propdef;  // associate the entire object with the tag for comvenience later
                    }
                }
            }
            this.Visible = true;
        }
        /// <summary>
        /// Parses the Definition file assumed to be passed in passed it to ParseRow for each file
        /// </summary>
        /// <param name="sFilename"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        private int ParseDefinitionFileCsv(string sFilename, ref string sError)
        {
            // parse and place values into the defintion table
            try
            {
                using (StreamReader r = new StreamReader(sFilename))
                {
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        string[] row = line.Split(',');
                        ParseRow(row, ref sError);
                    }
                }
            }
            catch (Exception e)
            {
                sError = e.Message;
                return 1;
            }
            if (string.IsNullOrEmpty(m_sPropertyType))
            {
                sError = "No property type found in definition file. Possibly wrong type of file.";
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// After a ros is read as a string it is parsed by this routine and placed into the proper place
        /// in the property definition or choice definition list
        /// </summary>
        /// <param name="row"></param>
        /// <param name="sError"></param>
        private int ParseRow(string[] row, ref string sError)
        {
            if (row.Length < 1) return 0;
            switch (row[0].ToUpper().Trim())
            {
                case "PROPERTYTYPE":
                    if (row.Length > 1)  m_sPropertyType = row[1].Trim(); return 0;
                case "VERSION":
                    if (row.Length > 1) m_iVersion = Convert.ToInt32(row[1].Trim()); return 0;
                case "HEADING":
                case "COMMENT": return 0; // not used
            }
            // didn't get a "type" so get the type

            if (row.Length < 2) return 0;
            switch (row[1].ToUpper().Trim())
            {
                case "PARAMETER":
                    {
                        CPropertyDef newdef = new CPropertyDef();
                        newdef.EditableBy = row[2].Trim().ToUpper();
                        newdef.ViewableBy = row[3].Trim().ToUpper();
                        newdef.UniqueName = row[4].Trim();
                        newdef.DataType = row[5].Trim().ToUpper();
                        newdef.Prompt = row[6].Trim();
                        newdef.Category = row[7].Trim();
                        newdef.MinValue = row[8].Trim();
                        newdef.MaxValue = row[9].Trim();
                        newdef.DefaultValue = row[10].Trim(); // as correspond to strings
                        for (int i = 11; i < row.Length; i++) newdef.Description += row[i]; // concat description
                        if (m_PropertyDefs == null) m_PropertyDefs = new ArrayList();
                        m_PropertyDefs.Add(newdef);
                    }
                    break;
                case "CHOICE":
                    {
                        CChoiceDef newdef = new CChoiceDef();
                        newdef.Name = row[2].Trim();
                        newdef.iValue = Convert.ToInt32(row[3]);
                        newdef.Display = row[4].Trim();
                        newdef.Description = row[5];
                        if (m_ChoiceDefs == null) m_ChoiceDefs = new ArrayList();
                        m_ChoiceDefs.Add(newdef);
                    }
                    break;
                default: break;
            }
            return 0;
        }
        /// <summary>
        /// Parses the default product parameter csv file passed in and places the data into "m_Properties". returns a 1 if the
        /// specified file can't be found. returns a 2 if the PropertyType can't be found in the specified file and a 3 if the file is
        /// not the correct kind for this control (based on the type file)
        /// </summary>
        /// <param name="sFilename"></param>
        /// <param name="sError"></param>
        private int ParsePropertyFileCsv(string sFilename, ref string sError)
        {
            // parse and place values into the defintion table
            try
            {
                using (StreamReader r = new StreamReader(sFilename))
                {
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        string[] row = line.Split(',');
                        ParsePropertyRow(row, ref sError);
                    }
                }
            }
            catch (Exception e)
            {
                sError = e.Message;
                return 1;
            }
            // check the file and type
            string typestring = GetPropertyValueSpecial("PropertyType");
            if (typestring == null)
            {
                sError = "PropertyType not found in specified file. File might not be correct type.";
                return 2;
            }
            else if (typestring.ToUpper() != m_sPropertyType.ToUpper())
            {
                sError = "PropertyType of specified file is: " + typestring +
                    ".  It must be " + m_sPropertyType + " for this application.";
                return 3;
            }
            return 0;
        }


        /// <summary>
        /// Just like ParseRow for the Definition file except for the Product Property File
        /// </summary>
        /// <param name="row"></param>
        /// <param name="sError"></param>
        private int ParsePropertyRow(string[] row, ref string sError)
        {
            CProperty newdef = new CProperty();
            if (row.Length < 2) return 0;
            newdef.sName = row[0];
            newdef.sValue = row[1];

            // sometimes the value is fractured if it has commas it in so concat it back
            if (row.Length > 2)
            {
                for (int i = 2; i < row.Length; i++)
                {
                    newdef.sValue += "," + row[i];
                }
            }
            if (m_Properties == null) m_Properties = new ArrayList();
            m_Properties.Add(newdef);
            return 0;
        }

        /// <summary>
        /// Writes all of the properties that are saved by 
        /// </summary>
        /// <param name="sFilename"></param>
        /// <param name="bOverwrite"></param>
        /// <returns></returns>
        private int SavePropertyFileCsv(string sFilename, bool bOverwrite, ref string sError)
        {
            try
            {
                if (!bOverwrite && File.Exists(sFilename))
                {
                    sError = "File exists: " + sFilename;
                    return 1;
                }
                string sLine = "";
                TextWriter wr = new StreamWriter(sFilename);
                sLine = "PropertyType," + m_sPropertyType;
                wr.WriteLine(sLine);

                foreach (CPropertyDef propdef in m_PropertyDefs)
                {
                    // get the property value as assigned
                    string sValue = GetRawProperty(propdef);
                    sLine = propdef.UniqueName + "," + sValue;
                    wr.WriteLine(sLine);
                }
                wr.Close();
                return 0;
            }
            catch (Exception e)
            {
                sError = e.Message;
                return 2;
            }
        }


        /// <summary>
        /// Converts whatever raw product value is to what is to be displayed in relation to the 
        /// propertydef for it
        /// </summary>
        /// <param name="myPropertyDef"></param>
        /// <returns></returns>
        private string GetPropertyDisplayValue(CPropertyDef myPropertyDef)
        {
            return PropertyToDisplay(myPropertyDef, GetRawProperty(myPropertyDef));
        }

        /// <summary>
        /// Returns the property value that is associated with the relevant property definition or the default value
        /// if it is not defined.
        /// </summary>
        /// <param name="myPropertyDef"></param>
        /// <returns></returns>
        private string GetRawProperty(CPropertyDef myPropertyDef)
        {
            bool bFoundIt = false;
            string sRetVal = "";

           // scan throught the property list to find the defition item
            if (m_Properties != null)
            {
                foreach (CProperty myProp in m_Properties)
                {
                    if (myPropertyDef.UniqueName.ToUpper() == myProp.sName.ToUpper())
                    {
                        sRetVal = myProp.sValue;
                        bFoundIt = true;
                        break;
                    }
                }
            }
            if (bFoundIt)
                return sRetVal;
            return myPropertyDef.DefaultValue;
        }

        /// <summary>
        /// Converts the current raw store property to the equivalent display mode value for the PropertyDef that is passed in
        /// </summary>
        /// <param name="myPropertyDef"></param>
        /// <param name="sRawProperty"></param>
        /// <returns></returns>
        private string PropertyToDisplay(CPropertyDef myPropertyDef, string sRawProperty)
        {
            switch (myPropertyDef.DataType.ToUpper())
            {
                // return the value itself
                case "FLOAT":
                case "INTEGER":
                case "TEXT":
                case "FILE": return sRawProperty;
                // return a false or true
                case "BOOLEAN":
                    {
                        if (string.IsNullOrEmpty(sRawProperty)) return "False";
                        // see if these is an F or T as the first character
                        if (sRawProperty.Substring(0,1).ToUpper() == "F")
                            return "False";
                        if (sRawProperty.Substring(0,1).ToUpper() == "T")
                            return "True";
                        if (sRawProperty.Substring(0,1).ToUpper() == "N")
                            return "False";
                        if (sRawProperty.Substring(0,1).ToUpper() == "Y")
                            return "True";
                        if (sRawProperty.Substring(0,1) == "0")
                            return "False";
                        if (sRawProperty.Substring(0,1) == "1")
                            return "True";
                        return "False";  // only thing is to assume false
                    }
                case "CHOICE":
                    {
                        int iChoice = 1;
                        try
                        {
                            iChoice = Convert.ToInt32(sRawProperty);
                        }
                        catch
                        {
                        }
                        // now find a matching choice def's choice
                        bool bFound = false;
                        string sRetVal = "";
                        if (m_ChoiceDefs != null)
                        {
                            foreach (CChoiceDef myChoice in m_ChoiceDefs)
                            {
                                // make sure that the selected choice is associated
                                if (myPropertyDef.MinValue == myChoice.Name &&
                                    iChoice == myChoice.iValue)
                                {
                                    sRetVal = myChoice.Display;
                                    bFound = true;
                                    break;
                                }
                            }
                        }
                        if (!bFound) sRetVal = "Invalid: "+sRawProperty;  // indicate that the property value given is not valid
                        return sRetVal;
                    }
                default:
                    break;
            }
            return sRawProperty;
        }
        /// <summary>
        /// updates description box on entry into the row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvProperties_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            CPropertyDef myDef = (CPropertyDef)(dgvProperties.Rows[e.RowIndex].Tag);
            if (myDef != null)
            {
                string sDescription = myDef.Description;
                if (!(sDescription == null) && sDescription.Length > 0)
                {
                    sDescription = sDescription.Replace("\"", "");
                }
                txtDescription.Text = myDef.Prompt + " (" + myDef.UniqueName + ")" + 
                    Environment.NewLine + Environment.NewLine + sDescription;
            }
        }

        /// <summary>
        /// Updates the property store value, copied to the parameter, based on the type passed to it, will
        /// find and alter if the parameter exists
        /// </summary>
        /// <param name="myPropertyDef"></param>
        /// <param name="sRawProperty"></param>
        private void SetRawProperty(CPropertyDef myPropertyDef, string sRawProperty)
        {
            // start the list if no property file was loaded
            if (m_Properties == null) m_Properties = new ArrayList();
            if (m_Properties != null)
            {
                // search for a match in the existing properties
                foreach (CProperty myProp in m_Properties)
                {
                    // if matches then just update the value and
                    // return as there should only be one match
                    if (myPropertyDef.UniqueName.ToUpper() == myProp.sName.ToUpper())
                    {
                        string sOldValue = myProp.sValue;
                        myProp.sValue = sRawProperty;
                        if (PropertyChanged != null)
                        {
                            PropertyChangedArgs pca = new PropertyChangedArgs();
                            pca.sPropertyName = myPropertyDef.UniqueName;
                            pca.sOldProperty = sOldValue;
                            pca.sNewProperty = sRawProperty;
                            PropertyChanged(this, pca);
                        }
                        return;
                    }
                }
                CProperty myNewProp = new CProperty();
                myNewProp.sName = myPropertyDef.UniqueName;
                myNewProp.sValue = sRawProperty;
                m_Properties.Add(myNewProp);
                if (PropertyChanged != null)
                {
                    PropertyChangedArgs pca = new PropertyChangedArgs();
                    pca.sPropertyName = myPropertyDef.UniqueName;
                    pca.sOldProperty = myPropertyDef.DefaultValue;
                    pca.sNewProperty = sRawProperty;
                    PropertyChanged(this, pca);
                }
            }
        }

        /// <summary>
        /// Toggles bool are increments choices or opens up an image selector
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvProperties_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            string sRawProperty = "";
            string sDisplayProperty = "";
            CPropertyDef myDef = (CPropertyDef)(dgvProperties.Rows[e.RowIndex].Tag);
            if (myDef != null && myDef.Editable(m_sUser))
            {
                switch (myDef.DataType.ToUpper())
                {
                    case "FLOAT":
                    case "INTEGER":
                    case "TEXT": break;
                    case "BOOLEAN":
                        {
                            sRawProperty = GetRawProperty(myDef);
                            // convert to display mode which checks input validity
                            string sDisp = PropertyToDisplay(myDef, sRawProperty);
                            sRawProperty = (sDisp == "True") ? "False" : "True";
                            SetRawProperty(myDef, sRawProperty);
                            sDisplayProperty = PropertyToDisplay(myDef, sRawProperty);
                            // find the row with the corresponding definition and reset it
                            foreach (DataGridViewRow row in dgvProperties.Rows)
                            {
                                CPropertyDef tmpDef = (CPropertyDef)(row.Tag);
                                if (tmpDef.UniqueName == myDef.UniqueName)
                                {
                                    row.Cells[1].Value = sDisplayProperty;
                                    break;
                                }
                            }
                            break;
                        }
                    case "FILE":
                        {
                            string sPath = "";
                            string sData = GetRawProperty(myDef).Trim();
                            if (!string.IsNullOrEmpty(sData))
                            {
                                string sDirectory = Path.GetDirectoryName(sData);
                                if (sDirectory != null && Directory.Exists(sDirectory))
                                    sPath = sDirectory;
                                else
                                    sPath = "";
                            }
                            // if no path yet use a default path
                            if (sPath == "" && !string.IsNullOrEmpty(myDef.DefaultFolder))
                            {
                                sPath = myDef.DefaultFolder;
                            }

 
                            string sMask = myDef.MinValue;
                            string sCategory = myDef.MaxValue;
                            if (string.IsNullOrEmpty(sMask))
                                sMask = "*.bmp;*.jpg";
                            if (string.IsNullOrEmpty(sCategory))
                                sCategory = "Image Files";
                            string[] parts = sMask.Split(';');
                            string sFilter = sCategory + " (";
                            foreach (string part in parts)
                                sFilter += part + " ";
                            sFilter = sFilter.Substring(0, sFilter.Length - 1);
                            sFilter += ")|" + sMask;

                            if (sPath != "")
                                ofdSelectFile.InitialDirectory = sPath;
                            ofdSelectFile.FileName = sMask;
                            ofdSelectFile.Filter = sFilter;
                            ofdSelectFile.DereferenceLinks = false; // do not do links
                            DialogResult dlgrslt = ofdSelectFile.ShowDialog();
                            if (dlgrslt == DialogResult.OK)
                            {
                                sRawProperty = ofdSelectFile.FileName;
                                SetRawProperty(myDef, sRawProperty);
                                sDisplayProperty = PropertyToDisplay(myDef, sRawProperty);
                                // store the value
                                dgvProperties.Rows[e.RowIndex].Cells[1].Value = sDisplayProperty;
                                dgvProperties.RefreshEdit();
                            }
                            break;
                        }
                    case "CHOICE":
                        {
                            int iMinChoice = 10000;
                            int iMaxChoice = -1;
                            if (m_ChoiceDefs == null)
                                break;
                            // find the min and max choices
                            foreach (CChoiceDef choice in m_ChoiceDefs)
                            {
                                if (myDef.MinValue == choice.Name)
                                {
                                    if (choice.iValue < iMinChoice)
                                        iMinChoice = choice.iValue;
                                    if (choice.iValue > iMaxChoice)
                                        iMaxChoice = choice.iValue;
                                }
                            }
                            if (iMinChoice < 0 || iMaxChoice < 0 || iMaxChoice < iMinChoice)
                                break; // using properties at this point
                            sRawProperty = GetRawProperty(myDef);
                            int iCurrentChoice = 1;
                            try
                            {
                                iCurrentChoice = Convert.ToInt32(sRawProperty);
                            }
                            catch
                            {
                            }
                            // if not a valid set just return
                            if (iCurrentChoice < iMinChoice ||
                                iCurrentChoice > iMaxChoice) break;
                            iCurrentChoice++;
                            if (iCurrentChoice > iMaxChoice)
                                iCurrentChoice = iMinChoice;
                            sRawProperty = iCurrentChoice.ToString();
                            SetRawProperty(myDef, sRawProperty);
                            sDisplayProperty = PropertyToDisplay(myDef, sRawProperty);
                            dgvProperties.Rows[e.RowIndex].Cells[1].Value = sDisplayProperty;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// This is critical and tricky - we have to check the validity of the value entered based upon the order of priority
        /// as follows:
        ///  1. if the min and max values are present use those as the bounds on what you can enter
        ///  2. if the data type is an integer or float try to do the coversion and check the contents against the min and max values
        /// </summary>
        private void dgvProperties_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // only need items in the right column
            if (e.ColumnIndex != 1) return;

            // clear out old error on this row
            dgvProperties.Rows[e.RowIndex].ErrorText = "";

            // don't try to validate the 'new' row until finished editing since there
            // is not any point in validating its initial value.
            if (dgvProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly) return;
            if (dgvProperties.Rows[e.RowIndex].IsNewRow) return;
            // get the current propertdef corresponding to this row
            CPropertyDef myDef = (CPropertyDef)(dgvProperties.Rows[e.RowIndex].Tag);
            if (myDef != null)
            {
                switch (myDef.DataType.ToUpper())
                {
                    case "FLOAT":
                        {
                            // convert max and min values if present
                            double dbVal;
                            string sMessage;
                            double dMin = double.MinValue;
                            double dMax = double.MaxValue;
                            double dMin1, dMax1;
                            if (Double.TryParse(myDef.MinValue, out dMin1)) dMin = dMin1;
                            if (Double.TryParse(myDef.MaxValue, out dMax1)) dMax = dMax1;
                            // first try the conversion to double and the bounds checking
                            if (!Double.TryParse(e.FormattedValue.ToString(), out dbVal) ||
                                dbVal < dMin || dbVal > dMax)
                            {
                                e.Cancel = true;
                                sMessage = myDef.Prompt + " cannot be set to " + e.FormattedValue.ToString() + Environment.NewLine + Environment.NewLine;
                                if (dMin != double.MinValue && dMax != double.MaxValue)
                                {
                                    sMessage += "It must be in the range " + dMin.ToString() + " through " + dMax.ToString();
                                }
                                else if (dMin == double.MinValue)
                                {
                                    sMessage += "It must be less than or equal to " + dMax.ToString();
                                }
                                else
                                {
                                    sMessage += "It must be greater than or equal to " + dMin.ToString();
                                }
                                MessageBox.Show(sMessage);
                            }
                            else
                            {
                                SetRawProperty(myDef, e.FormattedValue.ToString());
                            }
                            break;
                        }
                    case "INTEGER":
                        {
                            int ivDef;
                            string sMessage;
                            int iMin = int.MinValue;
                            int iMin1;
                            int iMax = int.MaxValue;
                            int iMax1;
                            if (Int32.TryParse(myDef.MinValue, out iMin1)) iMin = iMin1;
                            if (Int32.TryParse(myDef.MaxValue, out iMax1)) iMax = iMax1;
                            // first try the conversion to integer and the bounds checking
                            if (!Int32.TryParse(e.FormattedValue.ToString(), out ivDef) ||
                                ivDef < iMin || ivDef > iMax)
                            {
                                e.Cancel = true;
                                sMessage = myDef.Prompt + " cannot be set to " + e.FormattedValue.ToString() + 
                                    Environment.NewLine + Environment.NewLine;
                                if (iMin != int.MinValue && iMax != int.MaxValue)
                                {
                                    sMessage += "It must be in the range " + iMin.ToString() + " through " + iMax.ToString();
                                }
                                else if (iMin == int.MinValue)
                                {
                                    sMessage += "It must be less than or equal to " + iMax.ToString();
                                }
                                else
                                {
                                    sMessage += "It must be greater than or equal to " + iMin.ToString();
                                }
                                MessageBox.Show(sMessage);
                            }
                            else
                            {
                                SetRawProperty(myDef, e.FormattedValue.ToString());
                            }
                            break;
                        }
                        // no validation on text etc. possible
                    case "TEXT":
                    case "FILE":
                        {
                            SetRawProperty(myDef, e.FormattedValue.ToString());
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the split container with the property grid above the description box
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.dgvProperties = new DataGridView();
            this.Parameter = new DataGridViewTextBoxColumn();
            this.Value = new DataGridViewTextBoxColumn();
            this.txtDescription = new TextBox();
            this.ofdSelectFile = new OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperties)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.BackColor = Color.MediumBlue;
            this.splitContainer1.Panel1.Controls.Add(this.dgvProperties);
            this.splitContainer1.Panel2.Controls.Add(this.txtDescription);
            this.splitContainer1.Size = new Size(307, 585);
            this.splitContainer1.SplitterDistance = 292;
            this.splitContainer1.TabIndex = 1;
            // 
            // dgvProperties
            // 
            this.dgvProperties.AllowUserToAddRows = false;
            this.dgvProperties.AllowUserToDeleteRows = false;
            this.dgvProperties.AllowUserToResizeRows = false;
            this.dgvProperties.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvProperties.Columns.AddRange(new DataGridViewColumn[] {
                this.Parameter,
                this.Value});
            this.dgvProperties.Dock = DockStyle.Fill;
            this.dgvProperties.Location = new Point(0, 0);
            this.dgvProperties.MultiSelect = false;
            this.dgvProperties.Name = "dgvProperties";
            this.dgvProperties.RowHeadersVisible = false;
            this.dgvProperties.Size = new Size(307, 292);
            this.dgvProperties.TabIndex = 1;
            this.dgvProperties.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvProperties_CellDoubleClick);
            this.dgvProperties.CellValidating += new DataGridViewCellValidatingEventHandler(this.dgvProperties_CellValidating);
            this.dgvProperties.RowEnter += new DataGridViewCellEventHandler(this.dgvProperties_RowEnter);
            // 
            // Parameter
            // 
            this.Parameter.HeaderText = "Column1";
            this.Parameter.Name = "Parameter";
            // 
            // Value
            // 
            this.Value.HeaderText = "Column1";
            this.Value.Name = "Value";
            // 
            // txtDescription
            // 
            this.txtDescription.Dock = DockStyle.Fill;
            this.txtDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Location = new Point(0, 0);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new Size(307, 289);
            this.txtDescription.TabIndex = 0;
            // 
            // ofdSelectFile
            // 
            this.ofdSelectFile.FileName = "openFileDialog1";
            // 
            // HidPropertyGrid
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "HidPropertyGrid";
            this.Size = new Size(307, 585);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperties)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This class is used to create the list of definitions that are required to read 
        /// the properties and display them in any time of property file/book
        /// </summary>
        public class CPropertyDef
        {
            // the values in the original file that define everything in the file
            public string EditableBy;
            public string ViewableBy;
            public string UniqueName;
            public string DataType;
            public string Prompt;
            public string Category;
            public string MinValue;
            public string MaxValue;
            public string DefaultValue;
            public string Description;
            public string DefaultFolder;

            /// <summary>
            /// Returns yes if the specified user is allowed to view this property.  If no occurence of the users
            /// name is founr then false is returned
            /// </summary>
            /// <param name="sUser"></param>
            /// <returns></returns>
            public bool Viewable(string sUser)
            {
                if (string.IsNullOrEmpty(ViewableBy)) 
                    return false;
                if (ViewableBy.ToUpper() == "ALL") 
                    return true;
                string[] part = ViewableBy.Split(' ');
                foreach (string sPart in part)
                {
                    if (sPart.Trim().ToUpper() == sUser.Trim().ToUpper())
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Similarly
            /// </summary>
            /// <param name="sUser"></param>
            /// <returns></returns>
            public bool Editable(string sUser)
            {
                if (string.IsNullOrEmpty(EditableBy))
                    return false;
                if (EditableBy.ToUpper() == "ALL")
                    return true;
                string[] part = EditableBy.Split(' ');
                foreach (string sEPart in part)
                {
                    if (sEPart.Trim().ToUpper() == sUser.Trim().ToUpper())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This class maintains a choice from a choice table
        /// </summary>
        public class CChoiceDef
        {
            public string Name;  // the name of this choice set
            public int iValue;  // the enumeration that is saved
            public string Display; // the displayable version of the enumeration
            public string Description;  // the description of the value of the choice
        }
        /// <summary>
        /// just a class to hold the property name and value
        /// </summary>
        public class CProperty
        {
            public string sName;
            public string sValue;
        }
        /// <summary>
        /// The class for holding the event data for a property change in this product properties control
        /// </summary>
        public class PropertyChangedArgs : EventArgs
        {
            public string sPropertyName;
            public string sOldProperty;
            public string sNewProperty;
        }
    }
}
