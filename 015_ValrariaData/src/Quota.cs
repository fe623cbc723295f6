using BridaTix;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    /// <summary>
    /// <para>This class contains information from the Quota</para>
    /// <para>table in the Valraria database</para>
    /// </summary>

    public class Quota : MxAbObject
    {
        internal bool m_bModifiable;

        /// <summary>
        /// <para>Maps to the Quota_Id field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        internal MxString m_xQuotaId;

        /// <summary>
        /// <para>Maps to the Quota_Number field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        internal MxInteger m_xQuotaNumber;

        /// <summary>
        /// <para>Maps to the Data_Machine_Id field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        internal MxInteger m_xDataMachineId;

        /// <summary>
        /// <para>Maps to the Sequence_Number field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        internal MxInteger m_xSequenceNumber;

        /// <summary>
        /// <para>Maps to the Record_Id field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        internal MxInteger m_xRecordId;

        /// <summary>
        /// <para>Maps to the Name field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString Name;

        /// <summary>
        /// <para>Maps to the Parent_Key field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString ParentKey;

        /// <summary>
        /// <para>Maps to the FiscalYear field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxInteger FiscalYear;

        /// <summary>
        /// <para>Maps to the Quota_Value field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaValue;

        /// <summary>
        /// <para>Maps to the Corporate_Quota_Value field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble CorporateQuotaValue;

        /// <summary>
        /// <para>Maps to the Quota_Currency_Key field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString QuotaCurrencyKey;

        /// <summary>
        /// <para>Maps to the Owner field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString Owner;

        /// <summary>
        /// <para>Maps to the ReadAccess field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString ReadAccess;

        /// <summary>
        /// <para>Maps to the Creator field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString Creator;

        /// <summary>
        /// <para>Maps to the CreationDate field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDateTime CreationDate;

        /// <summary>
        /// <para>Maps to the ModifiedBy field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxString ModifiedBy;

        /// <summary>
        /// <para>Maps to the LastModifyDate field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDateTime LastModifyDate;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth1 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth1;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth2 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth2;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth3 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth3;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth4 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth4;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth5 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth5;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth6 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth6;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth7 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth7;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth8 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth8;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth9 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth9;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth10 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth10;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth11 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth11;

        /// <summary>
        /// <para>Maps to the QuotaWeightMonth12 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaWeightMonth12;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth1 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth1;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth2 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth2;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth3 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth3;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth4 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth4;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth5 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth5;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth6 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth6;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth7 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth7;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth8 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth8;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth9 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth9;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth10 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth10;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth11 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth11;

        /// <summary>
        /// <para>Maps to the QuotaAmountMonth12 field in the</para>
        /// <para>Quota table in the Valraria database</para>
        /// </summary>

        public MxDouble QuotaAmountMonth12;

        /// <summary>Whether the logged-in user may change this quota; QuotaAccess.ReadList sets it.</summary>
        public bool AccessPermitted;

        /// <summary>
        /// <para>Constructor</para>
        /// </summary>

        public Quota() : base()
        {
            // If Reset throws, the base object is disposed here before the exception leaves the
            // constructor, because the caller never receives an instance it could dispose.
            bool success = false;

            try
            {
                Reset();
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// <para>Called by Dispose</para>
        /// </summary>

        void FinalDispose()
        {
        }

        /// <summary>
        /// <para>Clears all member variables back to default</para>
        /// <para>values, without deleting this object or</para>
        /// <para>releasing its physical memory</para>
        /// </summary>

        public void Reset()
        {
            // Each field is created and added to FieldList only on the first call; later calls
            // just clear its value. This keeps Reset from adding duplicate entries to FieldList
            // when it runs again.
            if (m_xQuotaId == null)
            {
                m_xQuotaId = new MxString("Quota_Id", populateFieldLabels ? "Quota_Id" : "", 0, 100, false);
                m_xQuotaId.m_PhysicalName = "Quota_Id";
                FieldList.Add(m_xQuotaId);
            }
            else
            {
                m_xQuotaId.m_sValue = "";
            }
            if (m_xQuotaNumber == null)
            {
                m_xQuotaNumber = new MxInteger("Quota_Number", populateFieldLabels ? "Quota_Number" : "", 0, 60000, false);
                m_xQuotaNumber.m_PhysicalName = "Quota_Number";
                FieldList.Add(m_xQuotaNumber);
            }
            else
            {
                m_xQuotaNumber.m_iValue = 0;
            }
            if (m_xRecordId == null)
            {
                m_xRecordId = new MxInteger("Record_Id", populateFieldLabels ? "Record_Id" : "", 0, int.MaxValue, false);
                FieldList.Add(m_xRecordId);
            }
            else
            {
                m_xRecordId.m_iValue = 0;
            }
            if (m_xDataMachineId == null)
            {
                m_xDataMachineId = new MxInteger("Data_Machine_Id", populateFieldLabels ? "Data_Machine_Id" : "", int.MinValue, int.MaxValue, false);
                FieldList.Add(m_xDataMachineId);
            }
            else
            {
                m_xDataMachineId.m_iValue = 0;
            }
            if (m_xSequenceNumber == null)
            {
                m_xSequenceNumber = new MxInteger("Sequence_Number", populateFieldLabels ? "Sequence_Number" : "", 0, int.MaxValue, false);
                FieldList.Add(m_xSequenceNumber);
            }
            else
            {
                m_xSequenceNumber.m_iValue = 0;
            }
            if (Name == null)
            {
                Name = new MxString("Name", populateFieldLabels ? "Name" : "", 0, 79, true);
                Name.m_PhysicalName = "Name";
                FieldList.Add(Name);
            }
            else
            {
                Name.m_sValue = "";
            }
            if (ParentKey == null)
            {
                ParentKey = new MxString("Parent_Key", populateFieldLabels ? "Parent_Key" : "", 0, 500, true);
                FieldList.Add(ParentKey);
            }
            else
            {
                ParentKey.m_sValue = "";
            }
            if (FiscalYear == null)
            {
                // FiscalYear accepts 2000 through 2030, yet Reset clears it to 0 when the field
                // already exists.
                FiscalYear = new MxInteger("FiscalYear", populateFieldLabels ? "FiscalYear" : "", 2000, 2030, true);
                FiscalYear.m_PhysicalName = "FiscalYear";
                FieldList.Add(FiscalYear);
            }
            else
            {
                FiscalYear.m_iValue = 0;
            }
            if (QuotaValue == null)
            {
                // The logical name Quota_Value maps to the physical column "Quota". Several other
                // fields likewise map to physical names that differ from their logical names, such
                // as Owner_id, ReadOnly_id, Creator_Id and Create_Date.
                QuotaValue = new MxDouble("Quota_Value", populateFieldLabels ? "Quota_Value" : "", 0.0, MxDouble.MaxValue, 2, true);
                QuotaValue.m_PhysicalName = "Quota";
                FieldList.Add(QuotaValue);
            }
            else
            {
                QuotaValue.m_dValue = 0.0;
            }
            if (CorporateQuotaValue == null)
            {
                CorporateQuotaValue = new MxDouble("Corporate_Quota_Value", populateFieldLabels ? "Corporate_Quota_Value" : "", 0.0, MxDouble.MaxValue, 2, false);
                FieldList.Add(CorporateQuotaValue);
            }
            else
            {
                CorporateQuotaValue.m_dValue = 0.0;
            }
            if (QuotaCurrencyKey == null)
            {
                QuotaCurrencyKey = new MxString("Quota_Currency_Key", populateFieldLabels ? "Quota_Currency_Key" : "", 0, 500, true);
                FieldList.Add(QuotaCurrencyKey);
            }
            else
            {
                QuotaCurrencyKey.m_sValue = "";
            }
            if (Owner == null)
            {
                Owner = new MxString("Owner", populateFieldLabels ? "Owner" : "", 0, 500, true);
                Owner.m_PhysicalName = "Owner_id";
                FieldList.Add(Owner);
            }
            else
            {
                Owner.m_sValue = "";
            }
            if (ReadAccess == null)
            {
                ReadAccess = new MxString("ReadAccess", populateFieldLabels ? "ReadAccess" : "", 0, 500, true);
                ReadAccess.m_PhysicalName = "ReadOnly_id";
                FieldList.Add(ReadAccess);
            }
            else
            {
                ReadAccess.m_sValue = "";
            }
            if (Creator == null)
            {
                Creator = new MxString("Creator", populateFieldLabels ? "Creator" : "", 0, 500, false);
                Creator.m_PhysicalName = "Creator_Id";
                FieldList.Add(Creator);
            }
            else
            {
                Creator.m_sValue = "";
            }
            if (CreationDate == null)
            {
                CreationDate = new MxDateTime("CreationDate", populateFieldLabels ? "CreationDate" : "", false, false);
                CreationDate.m_PhysicalName = "Create_Date";
                FieldList.Add(CreationDate);
            }
            else
            {
                CreationDate.ValueNoCheck = "";
            }
            if (ModifiedBy == null)
            {
                ModifiedBy = new MxString("ModifiedBy", populateFieldLabels ? "ModifiedBy" : "", 0, 500, false);
                ModifiedBy.m_PhysicalName = "Modified_By_Id";
                FieldList.Add(ModifiedBy);
            }
            else
            {
                ModifiedBy.m_sValue = "";
            }
            if (LastModifyDate == null)
            {
                LastModifyDate = new MxDateTime("LastModifyDate", populateFieldLabels ? "LastModifyDate" : "", false, false);
                LastModifyDate.m_PhysicalName = "Last_Modify_Date";
                FieldList.Add(LastModifyDate);
            }
            else
            {
                LastModifyDate.ValueNoCheck = "";
            }
            if (QuotaWeightMonth1 == null)
            {
                QuotaWeightMonth1 = new MxDouble("QuotaWeightMonth1", populateFieldLabels ? "QuotaWeightMonth1" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth1);
            }
            else
            {
                QuotaWeightMonth1.m_dValue = 0.0;
            }
            if (QuotaWeightMonth2 == null)
            {
                QuotaWeightMonth2 = new MxDouble("QuotaWeightMonth2", populateFieldLabels ? "QuotaWeightMonth2" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth2);
            }
            else
            {
                QuotaWeightMonth2.m_dValue = 0.0;
            }
            if (QuotaWeightMonth3 == null)
            {
                QuotaWeightMonth3 = new MxDouble("QuotaWeightMonth3", populateFieldLabels ? "QuotaWeightMonth3" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth3);
            }
            else
            {
                QuotaWeightMonth3.m_dValue = 0.0;
            }
            if (QuotaWeightMonth4 == null)
            {
                QuotaWeightMonth4 = new MxDouble("QuotaWeightMonth4", populateFieldLabels ? "QuotaWeightMonth4" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth4);
            }
            else
            {
                QuotaWeightMonth4.m_dValue = 0.0;
            }
            if (QuotaWeightMonth5 == null)
            {
                QuotaWeightMonth5 = new MxDouble("QuotaWeightMonth5", populateFieldLabels ? "QuotaWeightMonth5" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth5);
            }
            else
            {
                QuotaWeightMonth5.m_dValue = 0.0;
            }
            if (QuotaWeightMonth6 == null)
            {
                QuotaWeightMonth6 = new MxDouble("QuotaWeightMonth6", populateFieldLabels ? "QuotaWeightMonth6" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth6);
            }
            else
            {
                QuotaWeightMonth6.m_dValue = 0.0;
            }
            if (QuotaWeightMonth7 == null)
            {
                QuotaWeightMonth7 = new MxDouble("QuotaWeightMonth7", populateFieldLabels ? "QuotaWeightMonth7" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth7);
            }
            else
            {
                QuotaWeightMonth7.m_dValue = 0.0;
            }
            if (QuotaWeightMonth8 == null)
            {
                QuotaWeightMonth8 = new MxDouble("QuotaWeightMonth8", populateFieldLabels ? "QuotaWeightMonth8" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth8);
            }
            else
            {
                QuotaWeightMonth8.m_dValue = 0.0;
            }
            if (QuotaWeightMonth9 == null)
            {
                QuotaWeightMonth9 = new MxDouble("QuotaWeightMonth9", populateFieldLabels ? "QuotaWeightMonth9" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth9);
            }
            else
            {
                QuotaWeightMonth9.m_dValue = 0.0;
            }
            if (QuotaWeightMonth10 == null)
            {
                QuotaWeightMonth10 = new MxDouble("QuotaWeightMonth10", populateFieldLabels ? "QuotaWeightMonth10" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth10);
            }
            else
            {
                QuotaWeightMonth10.m_dValue = 0.0;
            }
            if (QuotaWeightMonth11 == null)
            {
                QuotaWeightMonth11 = new MxDouble("QuotaWeightMonth11", populateFieldLabels ? "QuotaWeightMonth11" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth11);
            }
            else
            {
                QuotaWeightMonth11.m_dValue = 0.0;
            }
            if (QuotaWeightMonth12 == null)
            {
                QuotaWeightMonth12 = new MxDouble("QuotaWeightMonth12", populateFieldLabels ? "QuotaWeightMonth12" : "", 0.0, 100.0, 2, true);
                FieldList.Add(QuotaWeightMonth12);
            }
            else
            {
                QuotaWeightMonth12.m_dValue = 0.0;
            }
            if (QuotaAmountMonth1 == null)
            {
                QuotaAmountMonth1 = new MxDouble("QuotaAmountMonth1", populateFieldLabels ? "QuotaAmountMonth1" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth1);
            }
            else
            {
                QuotaAmountMonth1.m_dValue = 0.0;
            }
            if (QuotaAmountMonth2 == null)
            {
                QuotaAmountMonth2 = new MxDouble("QuotaAmountMonth2", populateFieldLabels ? "QuotaAmountMonth2" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth2);
            }
            else
            {
                QuotaAmountMonth2.m_dValue = 0.0;
            }
            if (QuotaAmountMonth3 == null)
            {
                QuotaAmountMonth3 = new MxDouble("QuotaAmountMonth3", populateFieldLabels ? "QuotaAmountMonth3" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth3);
            }
            else
            {
                QuotaAmountMonth3.m_dValue = 0.0;
            }
            if (QuotaAmountMonth4 == null)
            {
                QuotaAmountMonth4 = new MxDouble("QuotaAmountMonth4", populateFieldLabels ? "QuotaAmountMonth4" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth4);
            }
            else
            {
                QuotaAmountMonth4.m_dValue = 0.0;
            }
            if (QuotaAmountMonth5 == null)
            {
                QuotaAmountMonth5 = new MxDouble("QuotaAmountMonth5", populateFieldLabels ? "QuotaAmountMonth5" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth5);
            }
            else
            {
                QuotaAmountMonth5.m_dValue = 0.0;
            }
            if (QuotaAmountMonth6 == null)
            {
                QuotaAmountMonth6 = new MxDouble("QuotaAmountMonth6", populateFieldLabels ? "QuotaAmountMonth6" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth6);
            }
            else
            {
                QuotaAmountMonth6.m_dValue = 0.0;
            }
            if (QuotaAmountMonth7 == null)
            {
                QuotaAmountMonth7 = new MxDouble("QuotaAmountMonth7", populateFieldLabels ? "QuotaAmountMonth7" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth7);
            }
            else
            {
                QuotaAmountMonth7.m_dValue = 0.0;
            }
            if (QuotaAmountMonth8 == null)
            {
                QuotaAmountMonth8 = new MxDouble("QuotaAmountMonth8", populateFieldLabels ? "QuotaAmountMonth8" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth8);
            }
            else
            {
                QuotaAmountMonth8.m_dValue = 0.0;
            }
            if (QuotaAmountMonth9 == null)
            {
                QuotaAmountMonth9 = new MxDouble("QuotaAmountMonth9", populateFieldLabels ? "QuotaAmountMonth9" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth9);
            }
            else
            {
                QuotaAmountMonth9.m_dValue = 0.0;
            }
            if (QuotaAmountMonth10 == null)
            {
                QuotaAmountMonth10 = new MxDouble("QuotaAmountMonth10", populateFieldLabels ? "QuotaAmountMonth10" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth10);
            }
            else
            {
                QuotaAmountMonth10.m_dValue = 0.0;
            }
            if (QuotaAmountMonth11 == null)
            {
                QuotaAmountMonth11 = new MxDouble("QuotaAmountMonth11", populateFieldLabels ? "QuotaAmountMonth11" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth11);
            }
            else
            {
                QuotaAmountMonth11.m_dValue = 0.0;
            }
            if (QuotaAmountMonth12 == null)
            {
                QuotaAmountMonth12 = new MxDouble("QuotaAmountMonth12", populateFieldLabels ? "QuotaAmountMonth12" : "", 0.0, MxDouble.MaxValue, 2, true);
                FieldList.Add(QuotaAmountMonth12);
            }
            else
            {
                QuotaAmountMonth12.m_dValue = 0.0;
            }
            // Owner and ReadAccess accept only user or group keys taken from their own option
            // lists, and values outside those lists are refused. These settings are reapplied on
            // every Reset.
            Owner.m_bMustBeUserOrGroupKey = true;
            int optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
            Owner.m_iOptionListId = optionListId;
            Owner.m_bOptionListExclusive = true;
            ReadAccess.m_bMustBeUserOrGroupKey = true;
            optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
            ReadAccess.m_iOptionListId = optionListId;
            ReadAccess.m_bOptionListExclusive = true;
            // Default monthly weights add up to exactly 100: eight months at 8.33 and four at 8.34
            // give 66.64 + 33.36 = 100.00. Every third month takes the extra hundredth. Each
            // weight must also stay within the 0.0 to 100.0 range its field is built with.
            QuotaWeightMonth1.Value = 8.33;
            QuotaWeightMonth2.Value = 8.33;
            QuotaWeightMonth3.Value = 8.34;
            QuotaWeightMonth4.Value = 8.33;
            QuotaWeightMonth5.Value = 8.33;
            QuotaWeightMonth6.Value = 8.34;
            QuotaWeightMonth7.Value = 8.33;
            QuotaWeightMonth8.Value = 8.33;
            QuotaWeightMonth9.Value = 8.34;
            QuotaWeightMonth10.Value = 8.33;
            QuotaWeightMonth11.Value = 8.33;
            QuotaWeightMonth12.Value = 8.34;
            m_bModifiable = true;
            InitKey();
        }

        /// <summary>
        /// <para>Fetches the data from the Valraria database into</para>
        /// <para>this object.  The interactive query has already</para>
        /// <para>been opened and advanced to the next record before</para>
        /// <para>this method is invoked</para>
        /// <para>This method is called by Fetch methods of objects</para>
        /// <para>that inherit from the DbObject class.  It logically</para>
        /// <para>belongs to the DbObject class and though not private,</para>
        /// <para>should not be called from outside of class DbObject</para>
        /// <para>inheritors of class DbObject</para>
        /// </summary>
        /// <returns>True if the next record was fetched</returns>

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Internal_Fetch(BridaTix.IQuota Quota)
        {
            // This copies the query's current row into the fields without range checks, because it
            // writes the raw m_ values directly.
            m_xQuotaId.m_sValue = Quota.Quota_Id;
            m_xQuotaNumber.m_iValue = Quota.Quota_Number;
            m_xDataMachineId.m_iValue = Quota.Data_Machine_Id;
            m_xSequenceNumber.m_iValue = Quota.Sequence_Number;
            m_xRecordId.m_iValue = Quota.Record_Id;
            Name.m_sValue = Quota.Name;

            MxKey key = new MxKey();
            // Only one parent kind is taken, checked in the order Territory, then User (sales
            // leader), then Team. A record with more than one set keeps only the first. If none is
            // set, the key keeps no object name or value and ParentKey receives whatever an empty
            // MxKey formats to.
            if (0 < Quota.Territory_Id)
            {
                key.ObjectName = "Territory";
                key.Value = Convert.ToString(Quota.Territory_Id);
            }
            else if (0 < Quota.SalesLeader_Id.Length)
            {
                key.ObjectName = "User";
                key.Value = Quota.SalesLeader_Id;
            }
            else if (0 < Quota.Team_Id)
            {
                key.ObjectName = "Team";
                key.Value = Convert.ToString(Quota.Team_Id);
            }
            ParentKey.m_sValue = key.ToString();
            FiscalYear.m_iValue = Quota.FiscalYear;
            QuotaValue.m_dValue = Quota.Quota_Value;
            string sCurrencyKey = "";
            if (0 < Quota.Quota_Currency_Id.Length)
            {
                using (MxKey currencyKey = new MxKey())
                {
                    currencyKey.ObjectName = "Currency";
                    // Quota_Currency_Id is wrapped as a "Currency" key only when it is non-empty.
                    // Otherwise QuotaCurrencyKey is set to an empty string.
                    currencyKey.Value = Quota.Quota_Currency_Id.ToString();
                    sCurrencyKey = currencyKey.ToString();
                }
            }
            QuotaCurrencyKey.m_sValue = sCurrencyKey;
            // When Private is zero the record is public, so Owner and ReadAccess are both left
            // empty. SqlFetch relies on the same rule in reverse: an empty Owner writes Private =
            // 0.
            if (0 == Quota.Private)
            {
                Owner.m_sValue = "";
                ReadAccess.m_sValue = "";
            }
            else
            {
                Owner.m_sValue = User.GetUserKeyFromId(Quota.Owner_Id);
                // ReadAccess is read only for a private record whose ReadPriv is non-zero.
                // Otherwise it stays empty, even when ReadOnly_Id holds a value.
                if (0 == Quota.ReadPriv)
                {
                    ReadAccess.m_sValue = "";
                }
                else
                {
                    ReadAccess.m_sValue = User.GetUserKeyFromId(Quota.ReadOnly_Id);
                }
            }
            Creator.m_sValue = User.GetUserKeyFromId(Quota.Creator_Id);
            CreationDate.ValueNoCheck = Quota.Create_Date;
            ModifiedBy.m_sValue = User.GetUserKeyFromId(Quota.Modified_By_Id);
            LastModifyDate.ValueNoCheck = Quota.Last_Modify_Date;
            // The key is rebuilt from the newly fetched Quota_Id and Quota_Number, so m_key
            // matches the loaded record.
            InitKey();
            return true;
        }

        /// <summary>
        /// <para>Copies the changed data of this object into the</para>
        /// <para>interactive query before it is written to the</para>
        /// <para>Valraria database.</para>
        /// <para>This method is called by methods of objects</para>
        /// <para>that inherit from the DbObject class.  It logically</para>
        /// <para>belongs to the DbObject class and though not private,</para>
        /// <para>should not be called from outside of class DbObject</para>
        /// <para>inheritors of class DbObject</para>
        /// </summary>
        /// <returns>False if the record has no Quota_Id to be written</returns>

        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool SqlFetch(BridaTix.IQuota Quota, [MarshalAs(UnmanagedType.U1)] bool bFreeRecord, ref bool bUser)
        {
            bUser = false;
            if (!bFreeRecord)
            {
                string quota_Id = m_xQuotaId.m_sValue;
                // An empty Quota_Id means there is no key to write. The method returns false
                // before any field is copied, and bUser stays false.
                if (0 == quota_Id.Length)
                {
                    return false;
                }
                string value = m_xQuotaId.m_sValue;
                // Each FieldPublicEqual call compares the query's current value with this object's value
                // and may set bUser. A field is assigned only when the call returns true, so
                // unchanged columns are left untouched.
                if (FieldPublicEqual(Quota.Quota_Id, value, ref bUser))
                {
                    string sValue = m_xQuotaId.m_sValue;
                    Quota.Quota_Id = sValue;
                }
                int quotaNumber = m_xQuotaNumber.m_iValue;
                if (FieldPublicEqual(Quota.Quota_Number, quotaNumber, ref bUser))
                {
                    int iValue = m_xQuotaNumber.m_iValue;
                    Quota.Quota_Number = iValue;
                }
            }
            else
            {
                // The parent link (Territory, SalesLeader or Team) is written only when
                // bFreeRecord is true. Quota_Id and Quota_Number are written only when it is
                // false, so the key fields and the parent are never written in the same call.
                string sParentKey = ParentKey.m_sValue;
                if (0 < sParentKey.Length)
                {
                    // Any failure while parsing or applying the parent key is turned into
                    // MxKeyTypeException carrying the ParentKey text. That includes a malformed
                    // key, a non-numeric Territory or Team value, or an unknown object type.
                    try
                    {
                        MxKey key = new MxKey(ParentKey.m_sValue);
                        if (key.IsForObject("Territory"))
                        {
                            if (FieldPublicEqual(Quota.Territory_Id, int.Parse(key.Value), ref bUser))
                            {
                                Quota.Territory_Id = int.Parse(key.Value);
                            }
                        }
                        else if (key.IsForObject("User"))
                        {
                            if (FieldPublicEqual(Quota.SalesLeader_Id, key.Value, ref bUser))
                            {
                                Quota.SalesLeader_Id = key.Value;
                            }
                        }
                        else if (key.IsForObject("Team"))
                        {
                            if (FieldPublicEqual(Quota.Team_Id, int.Parse(key.Value), ref bUser))
                            {
                                Quota.Team_Id = int.Parse(key.Value);
                            }
                        }
                        else
                        {
                            throw new MxKeyTypeException(ParentKey.Value);
                        }
                    }
                    catch (Exception)
                    {
                        throw new MxKeyTypeException(ParentKey.Value);
                    }
                }
            }
            string sName = Name.m_sValue;
            if (FieldPublicEqual(Quota.Name, sName, ref bUser))
            {
                Quota.Name = Name.m_sValue;
            }
            int fiscalYear = FiscalYear.m_iValue;
            if (FieldPublicEqual(Quota.FiscalYear, fiscalYear, ref bUser))
            {
                Quota.FiscalYear = FiscalYear.m_iValue;
            }
            double dValue = QuotaValue.m_dValue;
            if (FieldPublicEqual(Quota.Quota_Value, dValue, ref bUser))
            {
                Quota.Quota_Value = QuotaValue.m_dValue;
            }
            string sCurrencyId = "";
            // A currency key that cannot be parsed is treated as no currency. An empty
            // Quota_Currency_Id is then written instead of an exception being raised.
            try
            {
                sCurrencyId = new MxKey(QuotaCurrencyKey.m_sValue).Value;
            }
            catch (Exception)
            {
                sCurrencyId = "";
            }
            if (FieldPublicEqual(Quota.Quota_Currency_Id, sCurrencyId, ref bUser))
            {
                Quota.Quota_Currency_Id = sCurrencyId;
            }
            string sOwner = Owner.m_sValue;
            // A non-empty Owner makes the record private and stores the owner's user id. Read
            // access is then private only if ReadAccess is also non-empty; otherwise ReadPriv is
            // cleared.
            if (0 != sOwner.Length)
            {
                string o_sUserId = User.GetUserIdFromKey(Owner.m_sValue);
                if (FieldPublicEqual(Quota.Private, 1, ref bUser))
                {
                    Quota.Private = 1;
                }
                if (FieldPublicEqual(Quota.Owner_Id, o_sUserId, ref bUser))
                {
                    Quota.Owner_Id = o_sUserId;
                }
                string sReadAccess = ReadAccess.m_sValue;
                if (0 != sReadAccess.Length)
                {
                    string o_sReadOnlyUserId = User.GetUserIdFromKey(ReadAccess.m_sValue);
                    if (FieldPublicEqual(Quota.ReadPriv, 1, ref bUser))
                    {
                        Quota.ReadPriv = 1;
                    }
                    if (FieldPublicEqual(Quota.ReadOnly_Id, o_sReadOnlyUserId, ref bUser))
                    {
                        Quota.ReadOnly_Id = o_sReadOnlyUserId;
                    }
                }
                else if (FieldPublicEqual(Quota.ReadPriv, 0, ref bUser))
                {
                    Quota.ReadPriv = 0;
                }
            }
            else
            {
                if (FieldPublicEqual(Quota.Private, 0, ref bUser))
                {
                    Quota.Private = 0;
                }
                if (FieldPublicEqual(Quota.ReadPriv, 0, ref bUser))
                {
                    Quota.ReadPriv = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// <para>Initializes the key from the key fields</para>
        /// <para>This method is called after a record has been fetched</para>
        /// <para>from the Valraria database and after certain other events</para>
        /// </summary>

        /// <summary>The quota's id as the quota view (MaQuotaView) sorts and filters its rows by it.</summary>
        internal MxString SortString { get { return m_xQuotaId; } }

        internal void InitKey()
        {
            m_key.ObjectName = "Quota";
            // The object key is "Quota" with the value Quota_Id and Quota_Number joined by a
            // comma. InitIQueryFromKeyString and ResetKey read these back as Value1 and Value2, so
            // the two parts must stay in this order.
            m_key.Value = m_xQuotaId.ToString() + "," + m_xQuotaNumber.ToString();
        }

        /// <summary>
        /// <para>Initializes the interactive query object using</para>
        /// <para>this object's key variable</para>
        /// </summary>

        internal void InitIQueryWithKey(ref BridaTix.IQuota Quota)
        {
            InitIQueryFromKeyString(ref Quota, m_key.ToString());
        }

        /// <summary>
        /// <para> Prepares the interactive query with the passed key</para>
        /// </summary>

        internal static void InitIQueryFromKeyString(ref BridaTix.IQuota Quota, string sKey)
        {
            MxKey key = new MxKey(sKey);
            // Only keys for the "Quota" object are accepted. Any other key type raises
            // MxKeyTypeException and leaves the query unchanged.
            if (key.IsForObject("Quota"))
            {
                Quota.Quota_Id = key.Value1;
                // Value2 must be numeric. A non-numeric Quota_Number raises a parse exception
                // here, not MxKeyTypeException.
                Quota.Quota_Number = int.Parse(key.Value2);
                return;
            }
            throw new MxKeyTypeException(sKey);
        }

        /// <summary>
        /// <para>Initializes this object's individual component key</para>
        /// <para>fields with memeber values</para>
        /// <para>This method is useful for setting the rest of the</para>
        /// <para>object member variables that are not key fields</para>
        /// <para>called after ResetKey() is called.</para>
        /// </summary>

        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            // This sets only the two key fields. Other members keep their current values, and
            // InitKey rebuilds m_key from the new values.
            if (key.IsForObject("Quota"))
            {
                string value = key.Value1;
                m_xQuotaId.m_sValue = value;
                int quotaNumber = int.Parse(key.Value2);
                m_xQuotaNumber.m_iValue = quotaNumber;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
            InitKey();
        }

        /// <summary>
        /// <para>Indicates whether or not this object is modifiable.</para>
        /// <para>An object may become unmodifiable if a query is</para>
        /// <para>created that joins the parent table of this object to</para>
        /// <para>other tables and will therefore not return unique</para>
        /// <para>results any longer</para>
        /// </summary>

        public bool IsModifiable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_bModifiable;
            }
        }

        /// <summary>
        /// <para>Dispose called when garbage collection</para>
        /// <para>or application decides (not garbage collecton thread)</para>
        /// </summary>

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            // FinalDispose runs only on an explicit dispose. The finally block makes sure
            // base.Dispose(true) still runs if FinalDispose throws.
            if (bDisposing)
            {
                try
                {
                    FinalDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
