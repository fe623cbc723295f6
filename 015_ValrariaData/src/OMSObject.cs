using System;
using BridaTix;

namespace Valraria.Data
{
    /// <summary>
    /// An abstract class from which all other OMS Objects derive.
    /// </summary>
    [Serializable]
    public abstract class OMSObject : MxAbObject
    {
        /// <summary>
        /// Key for this object.
        /// </summary>
        protected int m_StepId;

        /// <summary>
        /// Selects the type of object that results from the use of this object.
        /// </summary>
        /// <remarks>
        /// The following constants are available to use with this (remember to prefix constant names with Valraria):
        /// <c>APP_TYPE_WELCOME</c>,
        /// <c>APP_TYPE_BLANK</c>,
        /// <c>APP_TYPE_DIALOG</c>,
        /// <c>APP_TYPE_TEST</c>,
        /// <c>APP_TYPE_APPOINTMENT</c>,
        /// <c>APP_TYPE_LETTER</c>,
        /// <c>APP_TYPE_ACTION</c>,
        /// <c>APP_TYPE_MERGE_EMAIL</c>,
        /// <c>APP_TYPE_PROMPT_USER</c>,
        /// <c>APP_TYPE_CHECK_RESPONSE</c>,
        /// <c>APP_TYPE_PERSONAL</c>,
        /// <c>APP_TYPE_CAMPAIGN_REASON</c>.
        /// </remarks>
        protected MxInteger m_Type;
        /// <summary>
        /// <b>For future consideration.</b>
        /// </summary>
        protected MxInteger m_SubTypeId;
        /// <summary>
        /// Number of activities.
        /// </summary>
        /// <remarks>
        /// This property indicates the number of times that a step has been taken 
        /// or initialized since following from its derived class type.
        /// </remarks>
        protected MxInteger m_ActivityCnt;
        /// <summary>
        /// MAX_Duration from the OpenMarket_Step_Dat record.
        /// </summary>
        protected MxInteger m_Duration;
        /// <summary>
        /// MAX_Interval from the OpenMarket_Step_Dat record.
        /// </summary>
        protected MxInteger m_Interval;
        /// <summary>
        /// Reserved for internal use, corresponds to OpenMarket_Step_Dat field [lDummy1].
        /// </summary>
        protected MxInteger m_IDummy1;
        /// <summary>
        /// MAX_Cost from the OpenMarket_Step_Dat record.
        /// </summary>
        protected MxDouble m_Cost;
        /// <summary>
        /// Reserved for internal use, corresponds to OpenMarket_Step_Dat field [szDummy1].
        /// </summary>
        protected MxString m_szDummy1;
        /// <summary>
        /// Reserved for internal use, corresponds to OpenMarket_Step_Dat field [iDummy1].
        /// </summary>
        protected MxInteger m_iDummy1;
        /// <summary>
        /// Reserved for internal use, corresponds to OpenMarket_Step_Dat field [lDummy2].
        /// </summary>
        protected MxInteger m_iDummy2;
        /// <summary>
        /// MAX_Dynamic_Strat from the OpenMarket_Step_Dat record.
        /// </summary>
        protected MxInteger m_DynamicStrat;
        /// <summary>
        /// MAX_Orig_Step_Id from the OpenMarket_Step_Dat record.
        /// <remarks>
        /// For <see cref="Valraria.Data.Action"/> and <see cref="Appointment"/> objects only.
        /// </remarks>
        /// </summary>
        protected MxInteger m_OrigStepId;
        /// <summary>
        /// MAX_Description from the OpenMarket_Step_Dat record.
        /// <remarks>
        /// For <see cref="Valraria.Data.Action"/> and <see cref="Appointment"/> objects only.
        /// </remarks>
        /// </summary>
        protected MxString m_StepDesc;

        /// <summary>
        /// Readonly objects prefixed with m_ .
        /// </summary>
        /// <remarks>
        /// These are paired with internal variables and used with the SetCmds and SetDmds functions.
        /// </remarks>
        public MxString
            Name,
            Creator;

        /// <summary>
        /// Creation date of the object.
        /// </summary>
        /// <remarks>
        /// This is paired with an internal variable and used with the SetCmds and SetDmds functions.
        /// </remarks>
        public MxDateTime
            CreationDate;
        #region Properties
        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        /// <remarks>
        /// Used internally in public methods that use <see cref="MxKey"/> objects for retrieval.
        /// </remarks>
        protected virtual string ObjectName
        {
            get { return "MxOMSObject"; }
        }
        #endregion
        #region Member Functions

        ///<summary>
        /// Constructor method.
        ///</summary>
        public OMSObject()
            : base()
        {
            // reset MxFields to build correct MxField list
            Reset();
        }

        /// <summary>
        /// Reset the key of an object instance.
        /// </summary>
        /// <parameter name="keyStr">
        /// Complete keystring for new key.
        /// </parameter>
        public override void ResetKey(string keyStr)
        {
            MxKey pKey = new MxKey(keyStr);
            // The key value must parse as a 32-bit integer; a non-numeric or overflowing value
            // throws from Convert before the key is rebuilt.
            m_StepId = System.Convert.ToInt32(pKey.Value);
            this.UpdateKey();
        }

        /// <summary>
        /// Create a derived OMSObject instance based on the passed object type id.
        /// </summary>
        /// <parameter name="type">
        /// An <see cref="APP_TYPE"/> constant that corresponds to the passed object.
        /// </parameter>
        /// <returns>
        /// A reference to an <see cref="OMSObject"/> derived class specified by the parameter.
        /// </returns>
        internal static OMSObject CreateOMSObject(int type)
        {
            // Only the three campaign reason type codes produce an object; any other type yields
            // null, and list loads silently skip such rows.
            switch (type)
            {
                // campaign reason types
                case 17:
                case 18:
                case 19:
                    return new CampaignReason();
                default:
                    return (OMSObject)null;
            }
        }

        /// <summary>
        /// Method to setup member properties for a new object instance.
        /// <remarks>
        /// Use the constants for <c>APP_TYPE_CAMPAIGN_REASON</c>.
        /// </remarks>
        /// </summary>
        internal virtual void Reset()
        {
            // var needed for all setup functions
            MxInteger pField;        // local storage of commonly used pointers

            // Clearing the step id marks the object as unsaved, which GetCommand relies on to
            // refuse an update when the id is still 0.
            m_StepId = 0;

            // MAX_Type
            if (this.m_Type == null)
            {
                // Each field is created and added to FieldList only on the first Reset; later
                // calls just zero the value. A derived constructor calling Reset again therefore
                // adds no duplicate fields.
                pField = new MxInteger("MxOMS.Type", (populateFieldLabels) ? Strings.mxStepType : "", 0, 99, true);
                m_Type = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_Type.m_iValue = 0;

            // MAX_Name
            if (this.Name == null)
            {
                MxString pString = new MxString("MAX_Name", (populateFieldLabels) ? Strings.mxStepName : "", 0, 80, true);
                this.Name = pString;
                this.FieldList.Add(pString);
            }
            else
                this.Name.m_sValue = "";

            // MAX_Sub_Type
            if (this.m_SubTypeId == null)
            {
                pField = new MxInteger("MAX_Sub_Type", (populateFieldLabels) ? Strings.mxStepSubType : "", 0, 99, true);
                m_SubTypeId = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_SubTypeId.m_iValue = 0;

            // MAX_Activity_Cnt
            if (this.m_ActivityCnt == null)
            {
                pField = new MxInteger("MAX_Activity_Cnt", (populateFieldLabels) ? Strings.mxStepActivityCnt : "", 0, 99, true);
                m_ActivityCnt = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_ActivityCnt.m_iValue = 0;

            // MAX_Duration
            if (this.m_Duration == null)
            {
                pField = new MxInteger("MAX_Duration", (populateFieldLabels) ? Strings.mxStepDuration : "", 0, 999999999, true);
                m_Duration = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_Duration.m_iValue = 0;

            // MAX_Interval
            if (this.m_Interval == null)
            {
                pField = new MxInteger("MAX_Interval", (populateFieldLabels) ? Strings.mxStepInterval : "", 0, 999999999, true);
                m_Interval = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_Interval.m_iValue = 0;

            // lDummy1 - OpenMarket_Step_Dat
            if (this.m_IDummy1 == null)
            {
                pField = new MxInteger("lDummy1", (populateFieldLabels) ? Strings.mxStepLDummy1 : "", 0, 999999999, true);
                m_IDummy1 = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_IDummy1.m_iValue = 0;

            // MAX_Cost
            if (this.m_Cost == null)
            {
                // Cost keeps two decimals within plus or minus 99999999.99, and is zeroed rather
                // than recreated on later resets.
                MxDouble pDouble = new MxDouble("MAX_Cost", (populateFieldLabels) ? Strings.mxStepCost : "", -99999999.99, 99999999.99, 2, true);
                m_Cost = pDouble;
                this.FieldList.Add(pDouble);
            }
            else
                this.m_Cost.m_dValue = 0;

            // szDummy1 - OpenMarket_Step_Dat
            if (this.m_szDummy1 == null)
            {
                MxString pString = new MxString("szDummy1", (populateFieldLabels) ? Strings.mxStepSzDummy1 : "", 0, 4, true);
                m_szDummy1 = pString;
                this.FieldList.Add(pString);
            }
            else
                this.m_szDummy1.m_sValue = "";

            // iDummy1 - OpenMarket_Step_Dat
            if (this.m_iDummy1 == null)
            {
                pField = new MxInteger("iDummy1", (populateFieldLabels) ? Strings.mxStepIDummy1 : "", -99, 99, true);
                m_iDummy1 = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_iDummy1.m_iValue = 0;

            // lDummy2 - OpenMarket_Step_Dat
            if (this.m_iDummy2 == null)
            {
                pField = new MxInteger("lDummy2", (populateFieldLabels) ? Strings.mxStepLDummy2 : "", -9999, 9999, true);
                m_iDummy2 = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_iDummy2.m_iValue = 0;

            // MAX_Dynamic_Strat
            if (this.m_DynamicStrat == null)
            {
                pField = new MxInteger("MAX_Dynamic_Strat", (populateFieldLabels) ? Strings.mxStepDynamicStrat : "", -99, 99, true);
                m_DynamicStrat = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_DynamicStrat.m_iValue = 0;

            // MAX_Orig_Step_Id
            if (this.m_OrigStepId == null)
            {
                pField = new MxInteger("MAX_Orig_Step_Id", (populateFieldLabels) ? Strings.mxStepOrigStepId : "", 0, 999999999, true);
                m_OrigStepId = pField;
                this.FieldList.Add(pField);
            }
            else
                this.m_OrigStepId.m_iValue = 0;

            // MAX_Description
            if (this.m_StepDesc == null)
            {
                MxString pString = new MxString("MAX_Description", (populateFieldLabels) ? Strings.mxStepDescription : "", 0, 254, true);
                this.m_StepDesc = pString;
                this.FieldList.Add(pString);
            }
            else
                this.m_StepDesc.m_sValue = "";

            // MAX_Author_Id
            if (this.Creator == null)
            {
                // Unlike the other fields, author and creation date are created with the final
                // flag false, and GetCommand never writes them back.
                MxString pString = new MxString("MAX_Author_Id", (populateFieldLabels) ? Strings.mxStepAuthorId : "", 0, 512, false);
                this.Creator = pString;
                this.FieldList.Add(pString);
            }
            else
                this.Creator.m_sValue = "";

            // MAX_Create_Date
            if (this.CreationDate == null)
            {
                MxDateTime pDateTime = new MxDateTime("MAX_Create_Date", (populateFieldLabels) ? Strings.mxStepCreateDate : "", false, false);

                this.CreationDate = pDateTime;
                this.FieldList.Add(pDateTime);
            }
            else
                this.CreationDate.ValueNoCheck = "";
        }

        /// <summary>
        /// Update the object key after changes.
        /// </summary>
        internal virtual void UpdateKey()
        {
            // rebuild the key with a possible new m_StepId
            this.m_key.ObjectName = this.ObjectName;
            // The key value is only the step id as text, so two objects of one ObjectName with id
            // 0 share the same key.
            this.m_key.Value = m_StepId.ToString();
        }

        /// <summary>
        /// Creates a key string from a step id and object name.
        /// </summary>
        /// <parameter name="iStepId">
        /// An ID for in the OpenMarket_Step_Dat table.
        /// </parameter>
        /// <parameter name="iObjectName">
        /// A MAX object name like MxPromo or MxLetter.
        /// </parameter>
        /// <returns>
        /// A key string.
        /// </returns>
        internal static string MakeKeyString(int iStepId, string iObjectName)
        {
            MxKey pKey = new MxKey();
            pKey.Value = iStepId.ToString();
            pKey.ObjectName = iObjectName;
            // For example step id 42 with name MxResponseReason gives a key whose value field is
            // "42".
            return pKey.ToString();
        }

        /// <summary>
        /// Return an ID using a key string.
        /// </summary>
        /// <parameter name="keyStr">
        /// A valid MAX key string.
        /// </parameter>
        /// <returns>
        /// An integer ID.
        /// </returns>
        internal static int MakeKeyValue(string keyStr)
        {
            MxKey pKey = new MxKey(keyStr);
            // Throws if the key value is not a valid Int32.
            return System.Convert.ToInt32(pKey.Value);
        }

        /// <summary>
        /// Setup an IOMSObject using this object's key string.
        /// </summary>
        /// <parameter name="objPtr">
        /// A reference to an IOMSObject where a Step ID is set.
        /// </parameter>
        internal void SetupCommand(ref IOMSObject objPtr)
        {
            SetupCommand(ref objPtr, m_key.ToString());
        }

        /// <summary>
        /// Setup an IOMSObject command using the specified object's key string.
        /// </summary>
        /// <parameter name="objPtr">
        /// A reference to an IOMSObject where a Step ID is set.
        /// </parameter>
        /// <parameter name="keyStr">
        /// The key string used to set the Step ID.
        /// </parameter>
        internal static void SetupCommand(ref IOMSObject objPtr, string keyStr)
        {
            MxKey pKey = new MxKey(keyStr);
            // Only the step id is taken from the key; the object name part is ignored, so a key of
            // another object type selects by the same id.
            objPtr.Step_Id = System.Convert.ToInt32(pKey.Value);
        }

        /// <summary>
        /// Make this object represent a database entry.
        /// </summary>
        /// <parameter name="objPtr">
        /// A reference to an IOMSObject.
        /// </parameter>
        /// <returns>
        /// True if successful, otherwise, false.
        /// </returns>
        internal virtual bool SetCommand(IOMSObject objPtr)
        {
            // Copies every column from the access object; the caller must have a selected or
            // just-inserted row, otherwise stale values are read.
            m_StepId = objPtr.Step_Id;

            this.m_Type.m_iValue = objPtr.Type;

            this.Name.m_sValue = objPtr.Name;
            this.m_SubTypeId.m_iValue = objPtr.Sub_Type;
            this.m_ActivityCnt.m_iValue = objPtr.Activity_Cnt;
            this.m_Duration.m_iValue = objPtr.Duration;
            this.m_Interval.m_iValue = objPtr.Interval;
            this.m_IDummy1.m_iValue = objPtr.lDummy1;
            this.m_Cost.m_dValue = objPtr.Cost;
            this.m_szDummy1.m_sValue = objPtr.szDummy1;
            this.m_iDummy1.m_iValue = objPtr.iDummy1;
            this.m_iDummy2.m_iValue = objPtr.lDummy2;
            this.m_DynamicStrat.m_iValue = objPtr.Dynamic_Strat;
            this.m_OrigStepId.m_iValue = objPtr.Orig_Step_Id;
            this.m_StepDesc.m_sValue = objPtr.Description;
            // The stored creator id is turned into a display name, so Creator holds a name, not
            // the id.
            this.Creator.m_sValue = User.Name(objPtr.Creator_Id);
            this.CreationDate.ValueNoCheck = objPtr.Create_Date;
            // need to update the key because it might not use the step id
            this.UpdateKey();

            // Always reports success; failures surface only as exceptions from the access object.
            return true;
        }

        /// <summary>
        /// Make a database entry represent this object.
        /// </summary>
        /// <parameter name="objPtr">
        /// A reference to an IOMSObject.
        /// </parameter>
        /// <parameter name="bNew">
        /// To return true if a new object is to be created.
        /// </parameter>
        /// <parameter name="bDirty">
        /// To return true if changes are made to any attributes.
        /// </parameter>
        /// <returns>
        /// True if successful, otherwise, false.
        /// </returns>
        internal virtual bool GetCommand(IOMSObject objPtr, bool bNew, ref bool bDirty)
        {
            bool bChanged = false;
            // bDirty is set to true by mxfIsChanged whenever any compared column differs; Update
            // skips the write when it stays false.
            bDirty = false;

            // if bNew, set the step id
            if (bNew)
            {
                // For a new record the id and type are written unconditionally, before the
                // per-field change checks.
                objPtr.Step_Id = this.m_StepId;
                
                objPtr.Type = this.m_Type.m_iValue;
                // set changed and update, and the properties with the new properties

                if (FieldPublicEqual(objPtr.Name, this.Name.m_sValue, ref bDirty))
                    objPtr.Name = this.Name.m_sValue;
                if (FieldPublicEqual(objPtr.Sub_Type, this.m_SubTypeId.m_iValue, ref bDirty))
                    objPtr.Sub_Type = this.m_SubTypeId.m_iValue;
                if (FieldPublicEqual(objPtr.Activity_Cnt, this.m_ActivityCnt.m_iValue, ref bDirty))
                    objPtr.Activity_Cnt = this.m_ActivityCnt.m_iValue;
                if (FieldPublicEqual(objPtr.Duration, this.m_Duration.m_iValue, ref bDirty))
                    objPtr.Duration = this.m_Duration.m_iValue;
                if (FieldPublicEqual(objPtr.Interval, this.m_Interval.m_iValue, ref bDirty))
                    objPtr.Interval = this.m_Interval.m_iValue;
                if (FieldPublicEqual(objPtr.lDummy1, this.m_IDummy1.m_iValue, ref bDirty))
                    objPtr.lDummy1 = this.m_IDummy1.m_iValue;
                if (FieldPublicEqual(objPtr.Cost, this.m_Cost.m_dValue, ref bDirty))
                    objPtr.Cost = this.m_Cost.m_dValue;
                if (FieldPublicEqual(objPtr.szDummy1, this.m_szDummy1.m_sValue, ref bDirty))
                    objPtr.szDummy1 = this.m_szDummy1.m_sValue;
                if (FieldPublicEqual(objPtr.iDummy1, this.m_iDummy1.m_iValue, ref bDirty))
                    objPtr.iDummy1 = this.m_iDummy1.m_iValue;
                if (FieldPublicEqual(objPtr.lDummy2, this.m_iDummy2.m_iValue, ref bDirty))
                    objPtr.lDummy2 = this.m_iDummy2.m_iValue;
                if (FieldPublicEqual(objPtr.Dynamic_Strat, this.m_DynamicStrat.m_iValue, ref bDirty))
                    objPtr.Dynamic_Strat = this.m_DynamicStrat.m_iValue;
                if (FieldPublicEqual(objPtr.Orig_Step_Id, this.m_OrigStepId.m_iValue, ref bDirty))
                    objPtr.Orig_Step_Id = this.m_OrigStepId.m_iValue;
                if (FieldPublicEqual(objPtr.Description, this.m_StepDesc.m_sValue, ref bDirty))
                    objPtr.Description = this.m_StepDesc.m_sValue;

                // MAX_Author_Id and MAX_Create_Date not changeable

                bChanged = true;
            }
            else if (this.m_StepId != 0) // update
            {
                objPtr.Step_Id = this.m_StepId;
                objPtr.Type = this.m_Type.m_iValue;
                // set changed and update, and the properties with the new properties

                if (FieldPublicEqual(objPtr.Name, this.Name.m_sValue, ref bDirty))
                    objPtr.Name = this.Name.m_sValue;
                if (FieldPublicEqual(objPtr.Sub_Type, this.m_SubTypeId.m_iValue, ref bDirty))
                    objPtr.Sub_Type = this.m_SubTypeId.m_iValue;
                if (FieldPublicEqual(objPtr.Activity_Cnt, this.m_ActivityCnt.m_iValue, ref bDirty))
                    objPtr.Activity_Cnt = this.m_ActivityCnt.m_iValue;
                if (FieldPublicEqual(objPtr.Duration, this.m_Duration.m_iValue, ref bDirty))
                    objPtr.Duration = this.m_Duration.m_iValue;
                if (FieldPublicEqual(objPtr.Interval, this.m_Interval.m_iValue, ref bDirty))
                    objPtr.Interval = this.m_Interval.m_iValue;
                if (FieldPublicEqual(objPtr.lDummy1, this.m_IDummy1.m_iValue, ref bDirty))
                    objPtr.lDummy1 = this.m_IDummy1.m_iValue;
                if (FieldPublicEqual(objPtr.Cost, this.m_Cost.m_dValue, ref bDirty))
                    objPtr.Cost = this.m_Cost.m_dValue;
                if (FieldPublicEqual(objPtr.szDummy1, this.m_szDummy1.m_sValue, ref bDirty))
                    objPtr.szDummy1 = this.m_szDummy1.m_sValue;
                if (FieldPublicEqual(objPtr.szDummy1, this.m_szDummy1.m_sValue, ref bDirty))
                    objPtr.szDummy1 = this.m_szDummy1.m_sValue;
                if (FieldPublicEqual(objPtr.iDummy1, this.m_iDummy1.m_iValue, ref bDirty))
                    objPtr.iDummy1 = this.m_iDummy1.m_iValue;
                if (FieldPublicEqual(objPtr.lDummy2, this.m_iDummy2.m_iValue, ref bDirty))
                    objPtr.lDummy2 = this.m_iDummy2.m_iValue;
                if (FieldPublicEqual(objPtr.Dynamic_Strat, this.m_DynamicStrat.m_iValue, ref bDirty))
                    objPtr.Dynamic_Strat = this.m_DynamicStrat.m_iValue;
                if (FieldPublicEqual(objPtr.Orig_Step_Id, this.m_OrigStepId.m_iValue, ref bDirty))
                    objPtr.Orig_Step_Id = this.m_OrigStepId.m_iValue;
                if (FieldPublicEqual(objPtr.Description, this.m_StepDesc.m_sValue, ref bDirty))
                    objPtr.Description = this.m_StepDesc.m_sValue;
                bChanged = true;
            }
            // True whenever the command was built, whether or not any field actually changed.
            return bChanged;
        }
        #endregion
    }
}
