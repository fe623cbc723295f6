using Valraria.SharedUtilities;
using BridaTix;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ResourceManager = System.Resources.ResourceManager;

namespace Valraria.Data
{
    [Serializable]
    public abstract partial class MxAbObject : MxObject
    {
        /// <summary>
        /// User ID for customization overrides.  Used for housing the customized format changes.
        /// </summary>
        [NonSerialized]
        protected string m_CustomizationUserId;

        [field: NonSerialized]
        private MxCoreFieldList m_FieldList;

        /// <summary>
        /// Address book key for customization overrides.  Used for housing the customized format changes.
        /// </summary>
        protected string m_AddrBookKey;

        /// <summary>
        /// Resource manager in charge of retrieving values for field object names.  Such as TB for Tickler.  
        /// Field labels are depicted via the fieldNamesResource resource manager reference.
        /// </summary>
        [field: NonSerialized]
        protected ResourceManager fieldNamesResource;

        /// <summary>
        /// Resource manager for retrieving this if regular lookup fails.  Currently used only for form designer object label names.
        /// </summary>
        [field: NonSerialized]
        protected ResourceManager alternateFieldStringsResourceManager;

        /// <summary>
        /// true, if field labels shall be populated from resources; false, otherwise.
        /// </summary>
        internal bool populateFieldLabels;

        #region MxAbObject constructor(s) and destructor
        /// <summary>Default constructor.</summary>
        public MxAbObject()
        {
            // If any initializer throws, the flag stays false and the base object is disposed
            // before the exception propagates, so a half-built instance does not keep base
            // resources.
            bool suppressFinalize = false;
            try
            {
                m_FieldList = new MxCoreFieldList();
                populateFieldLabels = true;
                m_AddrBookKey = string.Empty;
                m_CustomizationUserId = string.Empty;

                // Reached only when every initializer succeeded.
                suppressFinalize = true;
            }
            finally
            {
                if (!suppressFinalize)
                    base.Dispose(true);
            }
        }

        /// <summary>Internal constructor.</summary>
        /// <param name="populateLabelsWithResources">true, if field labels shall be initialized; false, otherwise.</param>
        internal MxAbObject(bool populateLabelsWithResources)
        {
            // Same guard as the default constructor. If initialization fails, the base object is
            // disposed.
            bool suppressFinalize = false;
            try
            {
                m_FieldList = new MxCoreFieldList();
                // When false, SetFieldLabels still records the address book and user but leaves
                // the labels alone.
                populateFieldLabels = populateLabelsWithResources;
                m_AddrBookKey = string.Empty;
                m_CustomizationUserId = string.Empty;

                suppressFinalize = true;
            }
            finally
            {
                if (!suppressFinalize)
                    base.Dispose(true);
            }
        }
        #endregion MxAbObject constructor(s) and destructor


        #region Common helper methods

        /// <summary>Build a filter to select strings by their key name, starting at a key boundary.</summary>
        /// <param name="key">MxKey that is updated.</param>
        /// <param name="keyName">Key name</param>
        /// <param name="keyStart">Name boundary at start of key.</param>
        internal static void BuildStringKeyFilter(MxKey key, string keyName, string keyStart)
        {
            key.ObjectName = ar.coe(23108);
            // Value is reset first, so the filter is rebuilt from scratch in the fixed order:
            // prefix, key name, separator, key start, terminator.
            key.Value = "";
            key.Value = key.Value + ar.coe(23120);
            key.Value = key.Value + keyName;
            key.Value = key.Value + ar.coe(23041);
            key.Value = key.Value + keyStart;
            key.Value = key.Value + ar.coe(23050);
        }

        /// <summary>Set the field labels for this object with resources coming from the given address book.</summary>
        /// <param name="addrBookKey">Address book key from which the object resides in</param>
        /// <param name="userId">User ID in context</param>
        public void SetFieldLabels(string addrBookKey, string userId)
        {
            // Uses the fixed resource base name from this object's runtime type's assembly, so
            // derived types in other assemblies read their own resources.
            System.Resources.ResourceManager fieldNames = new ResourceManager(ar.coe(23052), this.GetType().Assembly);
            SetFieldLabels(addrBookKey, userId, fieldNames, null);
        }

        /// <summary>Set the field labels for this object with resources coming from the given connection.</summary>
        /// <param name="ma">The host referencing the given connection id.</param>
        /// <param name="conId">connection id in context</param>
        /// <param name="theFieldNamesResource">resource manager for the label</param>
        internal void SetFieldLabels(BridaTix.IMaHost ma, string conId, ResourceManager theFieldNamesResource)
        {
            object sessionUserIdObj = null;
            // The session user id is read through the out value. When the lookup fails or yields
            // no user object, an empty user id is used.
            bool bRet = ma.GetConnectionUserId(conId, out sessionUserIdObj);

            // The user id is upper-cased because dictionary keys are case-sensitive, and this
            // keeps ids that differ only in case mapping to the same customization entry.
            string sessionUserId = (bRet && sessionUserIdObj != null) ? sessionUserIdObj.ToString().ToUpper() : string.Empty;
            string sessionAddrBook = GetAddressBookKeyFromConnectionId(ma, conId);
            SetFieldLabels(sessionAddrBook, sessionUserId, theFieldNamesResource, null);
        }

        /// <summary>Set the field labels for this object with resources coming from the given address book.</summary>
        /// <param name="addrBookKey">Address book key from which the object resides in</param>
        /// <param name="userId">User ID in context</param>
        /// <param name="fieldNames">Resource manager for the field labels.</param>
        /// <param name="alternateStrings">The alternate resource manager for retrieving this if regular lookup fails.  Currently
        /// used only for form designer object label names.</param>
        internal void SetFieldLabels(string addrBookKey, string userId, ResourceManager fieldNames, ResourceManager alternateStrings)
        {
            // The key and user are stored before the early return, so customized-string lookups
            // still resolve even when labels are not populated.
            this.m_AddrBookKey = addrBookKey;
            this.m_CustomizationUserId = userId;

            // Field labels doesn't need to be populated from resource files.
            if (populateFieldLabels == false)
                return;

            // The resource managers are kept on the instance so later lookups can use the same
            // sources.
            fieldNamesResource = fieldNames;
            this.alternateFieldStringsResourceManager = alternateStrings;
            int count = 0;

            // Get the customized string names.
            NameValueCollection workingStringNames = this.CustomizedSharedStrings;

            // Every field's label is overwritten, and a field whose resource id yields nothing
            // gets an empty label.
            foreach (MxField var in this.FieldList)
            {
                string stringValue = FindLabelString(workingStringNames, fieldNamesResource, this.alternateFieldStringsResourceManager, var.m_sResourceId);
                var.m_sFieldLabel = stringValue;
                count++;
            }
        }


        /// <summary>Set the field labels for this object with resources coming from the given connection.</summary>
        /// <param name="addrBookKey">Address book key from which the object resides in</param>
        /// <param name="userId">User ID in context</param>
        /// <param name="theFieldNamesResource">resource manager for the label</param>
        internal void SetFieldLabels(string addrBookKey, string userId, ResourceManager theFieldNamesResource)
        {
            SetFieldLabels(addrBookKey, userId, theFieldNamesResource, null);
        }

        /// <summary>Helper method to retrieve a pSource field's value as a double value.</summary>
        /// <param name="sourceFieldName">name of the pSource field in search.</param>
        /// <returns>Value as a double value.</returns>
        internal double GetFieldDoubleValue(string sourceFieldName)
        {
            // A missing or non-numeric field yields 0, which cannot be told apart from a stored
            // zero. Use GetFieldDoubleValueEx or HasFieldDoubleValue to distinguish them.
            double fieldValue = 0.0;

            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                // An exact runtime type match is required, so types derived from MxDouble or
                // MxInteger are not treated as numeric here.
                if (sourceField.GetType().Equals(typeof(MxDouble)))
                    fieldValue = (sourceField as MxDouble).m_dValue;

                else if (sourceField.GetType().Equals(typeof(MxInteger)))
                    fieldValue = (sourceField as MxInteger).m_iValue;
            }
            return fieldValue;
        }

        /// <summary>Helper method to retrieve a pSource field's value as a double value.</summary>
        /// <param name="sourceFieldName">name of the pSource field in search.</param>
        /// <returns>Value as a double value.</returns>
        internal double GetFieldDoubleValueEx(string sourceFieldName)
        {
            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDouble)))
                    return (sourceField as MxDouble).m_dValue;

                else if (sourceField.GetType().Equals(typeof(MxInteger)))
                    return (sourceField as MxInteger).m_iValue;
            }

            // A missing or non-numeric field throws instead of returning 0.
            throw new MxNotTrueNumValueException();
        }

        /// <summary>Method that sees if data holder has a value for the given field.</summary>
        /// <param name="sourceFieldName">Filter by this data holder field.</param>
        /// <returns>True, if data for this field exists; false, otherwise.</returns>
        internal bool HasFieldDoubleValue(string sourceFieldName)
        {
            bool fieldValueFound = false;

            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                // Reports only that a numeric field exists, not that it holds a nonzero value.
                if (sourceField.GetType().Equals(typeof(MxDouble)))
                    fieldValueFound = true;

                else if (sourceField.GetType().Equals(typeof(MxInteger)))
                    fieldValueFound = true;
            }
            return fieldValueFound;
        }

        /// <summary>Helper method to retrieve a pSource field's value as a double value.</summary>
        /// <param name="sourceFieldName">name of the pSource field in search.</param>
        /// <returns>Value as a double value.</returns>
        internal double GetFieldDoubleValueStrict(string sourceFieldName)
        {
            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                MxField numericField = FieldList[sourceFieldName];
                if (numericField.GetType().Equals(typeof(MxDouble)))
                    return (numericField as MxDouble).m_dValue;

                else if (numericField.GetType().Equals(typeof(MxInteger)))
                    return (numericField as MxInteger).m_iValue;
            }

            // Same contract as GetFieldDoubleValueEx: a missing or non-numeric field throws.
            throw new MxNotTrueNumValueException();
        }

        /// <summary>Method that looks to see if the given field is a double or integer field type.</summary>
        /// <param name="sourceFieldName">Filter by this data holder field.</param>
        /// <returns>True, if data for this field is a double or integer type; false, otherwise.</returns>
        internal bool IsDoubleIntegerFieldType(string sourceFieldName)
        {
            bool isDoubleIntegerField = false;

            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDouble)))
                    isDoubleIntegerField = true;

                else if (sourceField.GetType().Equals(typeof(MxInteger)))
                    isDoubleIntegerField = true;
            }
            return isDoubleIntegerField;
        }

        /// <summary>Helper method to return the decimal length for fields that are of a MxDouble type.</summary>
        /// <param name="sourceFieldName">pSource field.</param>
        /// <returns>Decimal length.</returns>
        internal int GetDecimalLength(string sourceFieldName)
        {
            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                // Only exact MxDouble fields have decimal places. All other fields, and missing
                // ones, report 0.
                if (sourceField.GetType().Equals(typeof(MxDouble)) == true)
                    return (sourceField as MxDouble).m_iDecimalPlaces;
            }
            return 0;
        }

        /// <summary>Helper method to return the decimal length for fields that are of a MxDouble type.</summary>
        /// <param name="sourceFieldName">pSource field.</param>
        /// <returns>Decimal length.</returns>
        internal int GetDecimalLengthEx(string sourceFieldName)
        {
            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                MxField sourceField2 = FieldList[sourceFieldName];
                if (sourceField2.GetType().Equals(typeof(MxDouble)) == true)
                    return (sourceField2 as MxDouble).m_iDecimalPlaces;
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when an exact MxDouble field is set to display as currency, and 0 in every
        /// other case, including a missing field.
        /// </summary>
        internal int GetCurrencyFieldType(string sourceFieldName)
        {
            MxField sourceField = FieldList[sourceFieldName];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDouble)))
                {
                    if ((sourceField as MxDouble).m_displayCurrency)
                        return 1;
                    else
                        return 0;
                }
            }
            return 0;
        }

        // These forward to the helpers above (Column totals).
        internal bool FieldIsFloat(string sourceFieldName) { return IsDoubleIntegerFieldType(sourceFieldName); }
        internal double FieldFloatValue(string sourceFieldName) { return GetFieldDoubleValue(sourceFieldName); }
        internal int FieldCurrencyUnitId(string sourceFieldName) { return GetCurrencyFieldType(sourceFieldName); }

        /// <summary>1 for a duration field (an exact MxDuration), 0 otherwise, including a missing field.</summary>
        internal int FieldDurationId(string sourceFieldName)
        {
            MxField sourceField = FieldList[sourceFieldName];
            return (sourceField != null && sourceField.GetType().Equals(typeof(MxDuration))) ? 1 : 0;
        }

        #endregion Common helper methods

        private void Cleanup()
        {
        }

        /// <summary>
        /// Overloaded object Dispose method for understanding the Dispose process at runtime.
        /// </summary>
        /// <param name="disposing">The isDisposing flag.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing) // Ok to focus on managed resources states etc.
            {
                try
                {
                    Cleanup();
                }
                finally
                {
                    // The base dispose runs even if Cleanup throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        // Properties region ///////////////////////////////////////////////
        #region AbObject properties region

        public MxCoreFieldList FieldList
        {
            get
            {
                // The list is not serialized, so after deserialization it is null and has to be
                // recreated here. Fields present before serialization are not restored.
                if (m_FieldList == null)
                    m_FieldList = new MxCoreFieldList();
                return m_FieldList;
            }
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="sCurrencyPrefix">Currency symbol to use in the viewable string.</param>
        /// <param name="DurationNames">MxDurationsType object defining the text for the views of all minutes, hours, and days type
        /// fields.</param>
        /// <param name="bUseShortDateFormat">bool for whether or not, should the short date format be used on date fields.</param>
        /// <returns>A formatted string of the displayValue of a field.</returns>
        public string FieldViewValue(string sFieldName, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix, 
                                     MxDurationNames DurationNames, bool bUseShortDateFormat)
        {
            string returnValue = "";

            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
            {
                // Date fields take the short-date flag, and all other fields take the duration
                // names.
                if (sourceField.GetType().Equals(typeof(MxDateTime)) == true)
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix, bUseShortDateFormat);
                else
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix, DurationNames);
            }

            return returnValue;
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="sCurrencyPrefix">Currency symbol to use in the viewable string.</param>
        /// <param name="DurationNames">MxDurationsType object defining the text for the views of all minutes, hours, and days type
        /// fields.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs, it returns the exception message as a string
        /// value.</returns>
        public string FieldViewValue(string sFieldName, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix,
                                     MxDurationNames DurationNames)
        {
            return FieldViewValue(sFieldName, pCulture, sCurrencyPrefix, DurationNames, false);
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="sCurrencyPrefix">Currency symbol to use in the viewable string.</param>
        /// <param name="bUseShortDateFormat">bool for whether or not, should the short date format be used on date fields.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldViewValue(string sFieldName, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix, bool bUseShortDateFormat)
        {
            string returnValue = "";
            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDateTime)))
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix, bUseShortDateFormat);
                else
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix);
            }

            return returnValue;
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="sCurrencyPrefix">Currency symbol to use in the viewable string.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldViewValue(string sFieldName, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix)
        {
            return FieldViewValue(sFieldName, pCulture, sCurrencyPrefix, false);
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="bUseShortDateFormat">bool for whether or not, should the short date format be used on date fields.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldViewValue(string sFieldName, System.Globalization.CultureInfo pCulture, bool bUseShortDateFormat)
        {
            string returnValue = "";

            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDateTime)))
                    returnValue = sourceField.ToFriendlyString(pCulture, "", bUseShortDateFormat);
                else
                    returnValue = sourceField.ToFriendlyString(pCulture, "");
            }

            return returnValue;
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldViewValue(string sFieldName, System.Globalization.CultureInfo pCulture)
        {
            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDateTime)))
                    sourceField.ToFriendlyString(pCulture, "", true);
                else
                    sourceField.ToFriendlyString(pCulture, "");
            }

            // The result always comes from the non-short-date overload.
            return FieldViewValue(sFieldName, pCulture, false);
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldViewValue(string sFieldName)
        {
            // A fixed culture with user overrides turned off, so the result does not depend on the
            // machine's regional settings.
            return FieldViewValue(sFieldName, new System.Globalization.CultureInfo(ar.coe(23498), false));
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldFullValue(string sFieldName)
        {
            // A missing field gives "", while FieldFullValueSpecial gives null, which lets callers
            // tell a missing field apart from an empty one.
            string sFull = "";
            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
            {
                sFull = sourceField.ToString();
            }
            return sFull;
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sFieldName">pSource field's name, of which to retrieve the Viewed value.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs during the attempt, it will return the
        /// exception message as a string.</returns>
        public string FieldFullValueSpecial(string sFieldName)
        {
            string sFull = null;
            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
                sFull = sourceField.ToString();
            return sFull;
        }

        // Get the Formatted value of a MxField by typeID (MxField.m_sTypeID) (does NOT do lookups against resource table).
        public string FieldViewValueByTypeId(string sTypeId, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix, MxDurationNames DurationNames, bool bUseShortDateFormat)
        {
            string returnValue = "";

            // Looks up by the same indexer as the name-based overloads, so a key passed here is
            // resolved the same way as a field name.
            MxField sourceField = FieldList[sTypeId];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDateTime)))
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix, bUseShortDateFormat);
                else
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix, DurationNames);
            }

            return returnValue;
        }

        // Get the Formatted value of a MxField by typeID (MxField.m_sTypeID) (does NOT do lookups against resource table).
        public string FieldViewValueByTypeId(string sTypeId, System.Globalization.CultureInfo pCulture,
            string sCurrencyPrefix, MxDurationNames DurationNames)
        {
            return FieldViewValueByTypeId(sTypeId, pCulture, sCurrencyPrefix, DurationNames, false);
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sTypeId">Field's m_sTypeId, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="sCurrencyPrefix">Currency symbol to use in the viewable string.</param>
        /// <param name="bUseShortDateFormat">bool for whether or not, should the short date format be used on date fields.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs, it returns the exception message as a string
        /// value.</returns>
        public string FieldViewValueByTypeId(string sTypeId, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix, bool bUseShortDateFormat)
        {
            string returnValue = "";

            MxField sourceField = FieldList[sTypeId];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDateTime)))
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix, bUseShortDateFormat);
                else
                    returnValue = sourceField.ToFriendlyString(pCulture, sCurrencyPrefix);
            }

            return returnValue;
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sTypeId">Field's m_sTypeId, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <param name="sCurrencyPrefix">Currency symbol to use in the viewable string.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs, it returns the exception message as a string
        /// value.</returns>
        public string FieldViewValueByTypeId(string sTypeId, System.Globalization.CultureInfo pCulture, string sCurrencyPrefix)
        {
            return FieldViewValueByTypeId(sTypeId, pCulture, sCurrencyPrefix, false);
        }

        /// <summary>Get's the display/Viewable value for the given field name under the requirements of the
        /// passed in parameters.  If an error occurs during the attempt, it will return the exception message as a 
        /// string.</summary>
        /// <param name="sTypeId">Field's m_sTypeId, of which to retrieve the Viewed value.</param>
        /// <param name="pCulture">Culture in scope for the current user for which to get the Viewed value under.</param>
        /// <returns>A formatted string of the displayValue of a field.  If an error occurs, it returns the exception message as a string
        /// value.</returns>
        public string FieldViewValueByTypeId(string sTypeId, System.Globalization.CultureInfo pCulture)
        {
            string sField = "";
            if (FieldList[sTypeId] != null)
            {
                sField = FieldList[sTypeId].ToFriendlyString(pCulture, "");
            }
            return sField;
        }

        /// <summary>Method that assigned a sort value to the field, by it's name.</summary>
        /// <param name="sFieldName">pSource field's name.</param>
        /// <returns>A formatted string.</returns>
        public string FieldSortValue(string sFieldName, bool doEmptySortValueForLongFields)
        {
            string sField = "";
            MxField sourceField = FieldList[sFieldName];
            if (sourceField != null)
            {
                Type fieldType = sourceField.GetType();

                if (fieldType == typeof(MxDateTime))
                {
                    sField = sourceField.ToString();
                }

                else if (fieldType == typeof(MxDouble))
                {
                    // Fixed characters are stripped from the friendly text and the result is
                    // left-padded with zeros to 15 characters, so values with equal length sort as
                    // text in numeric order. Text already longer than 15 characters is not cut.
                    sField = sourceField.ToFriendlyString().Replace(ar.coe(23065), "").Replace(ar.coe(23521), "").Replace(ar.coe(23067), "").PadLeft(15, '0');
                }

                else if (fieldType == typeof(MxInteger))
                {
                    // Integers are left-padded with zeros to 10 characters. Any sign marker stays
                    // in the padded text, because this overload does no sign handling.
                    sField = sourceField.ToFriendlyString().PadLeft(10, '0');
                }

                else if (fieldType == typeof(MxIntegerAge) || fieldType == typeof(MxDuration))
                {
                    sField = sourceField.ToString().PadLeft(10, '0');
                }

                else if (sourceField.ToFriendlyString().Length > 20)
                {
                    if (doEmptySortValueForLongFields)
                        sField = "";
                    else
                        sField = sourceField.ToFriendlyString().Substring(0, 20);
                }

                else
                {
                    sField = sourceField.ToFriendlyString().ToString();
                }
            }
            return sField;
        }

        /// <summary>Method that assigned a sort value to the field, by it's name.</summary>
        /// <param name="sFieldName">pSource field's name.</param>
        /// <returns>A formatted string.</returns>
        public string FieldSortValue(string sFieldName)
        {
            // By default, long text fields sort as empty.
            return FieldSortValue(sFieldName, true);
        }

        /// <summary>Method that assigned a sort value to the field, by it's type id.</summary>
        /// <param name="sTypeId">Field's type id.</param>
        /// <returns>A formatted string.</returns>
        public string FieldSortValueByTypeId(string sTypeId)
        {
            string sField = "";
            MxField sourceField = FieldList[sTypeId];
            if (sourceField != null)
            {
                if (sourceField.GetType().Equals(typeof(MxDateTime)))
                    sField = sourceField.ToString();
                else if (sourceField.GetType().Equals(typeof(MxDouble)))
                {
                    // The invariant culture keeps the sort text identical for every user's
                    // culture.
                    string sDouble = sourceField.ToFriendlyString(System.Globalization.CultureInfo.InvariantCulture, ar.coe(17500));
                    bool bNeg = false;
                    int iPadCharCount = 15;
                    // When the text begins with the one-character marker, the marker is removed
                    // and the pad width drops to 14, so the marker added back afterwards keeps the
                    // total at 15. For example, 5 remaining characters become 14 padded characters
                    // plus the marker.
                    if (sDouble.Substring(0, 1) == ar.coe(23373))
                    {
                        bNeg = true;
                        sDouble = sDouble.Substring(1);
                        iPadCharCount = 14;
                    }
                    else if ((sourceField as MxDouble).m_dValue < 0)
                    {
                        bNeg = true;
                        sDouble = sDouble.Replace(ar.coe(23303), "").Replace(ar.coe(18645), "");
                    }
                    sField = sDouble.Replace(ar.coe(23065), "").Replace(ar.coe(23521), "").Replace(ar.coe(23067), "").PadLeft(iPadCharCount, '0');
                    if (bNeg)
                        sField = ar.coe(23373) + sField;
                }
                else if (sourceField.GetType().Equals(typeof(MxInteger)))
                {
                    string sInteger = sourceField.ToFriendlyString();
                    bool bNeg = false;
                    int iPadCharCount = 10;

                    // Same marker handling as for doubles, with a width of 9 plus the marker,
                    // making 10 in total.
                    if (sInteger.Substring(0, 1) == ar.coe(23373))
                    {
                        bNeg = true;
                        sInteger = sInteger.Substring(1);
                        iPadCharCount = 9;
                    }

                    sField = sInteger.PadLeft(iPadCharCount, '0');

                    if (bNeg)
                        sField = ar.coe(23373) + sField;
                }
                else if (sourceField.GetType().Equals(typeof(MxDuration)))
                {
                    string duration = sourceField.ToString();
                    bool isNegative = false;
                    int iPadCharCount = 10;

                    // Durations use their raw ToString text, not the friendly text, and follow the
                    // same 9-plus-marker rule.
                    if (duration.Substring(0, 1) == ar.coe(23373))
                    {
                        isNegative = true;
                        duration = duration.Substring(1);
                        iPadCharCount = 9;
                    }

                    sField = duration.PadLeft(iPadCharCount, '0');

                    if (isNegative)
                        sField = ar.coe(23373) + sField;
                }
                else
                    if (sourceField.ToFriendlyString().Length > 25)
                    sField = sourceField.ToFriendlyString().Substring(0, 25);
                else
                    sField = sourceField.ToFriendlyString();
            }
            return sField;
        }

        public string OwnerAddressBook
        {
            get { return m_AddrBookKey; }
            set { m_AddrBookKey = value; }
        }

        public string OwnerAddressBookUserId
        {
            get { return m_CustomizationUserId; }
            set { m_CustomizationUserId = value; }
        }

        #endregion AbObject properties region

        #region Customized Shared String Meta-programming helper methods.

        /// <summary>
        /// Private dummy name value colleciton, for use by other processes.
        /// </summary>
        private static NameValueCollection m_DummyCustomizedSharedStrs = null;

        /// <summary>
        /// Case-sensitive collection of customized shared strings.  The key is the name of the target database and the
        /// value is a NameValueCollection object of a customized shared string instance.
        /// A per-user per-database instance is held under its own key.
        /// </summary>
        private static Dictionary<string, NameValueCollection> m_CustomizedSharedStrDict;

        static MxAbObject()
        {
            m_DummyCustomizedSharedStrs = null;
            // Create the dictionary that holds references to all of the NameValueCollecions scoped to a specific AddrBookKey + UserId instance.
            m_CustomizedSharedStrDict = new Dictionary<string, NameValueCollection>();
            // Create a dummy NameValueCollection
            m_DummyCustomizedSharedStrs = new NameValueCollection();
        }

        /// <summary>
        /// Returns a NameValueCollection containing the customized shared string references.  This is a property
        /// for repetitive calls per MxAbObject class scope.
        /// </summary>
        internal NameValueCollection CustomizedSharedStrings
        {
            get
            {
                return GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId);
            }
        }
        
        /// <summary>Returns the string value for a given label.  It first checks if a customized NameValueCollection exists
        /// and then checks the personal customized value first.  If there is no customization override, it returns the
        /// value present in the resources file.</summary>
        /// <param name="native">A reference to the resource manager for the given object.  Used for situations where 
        /// the string is not cached.</param>
        /// <param name="stringName">Key name of the indexed string.</param>
        /// <returns>The appropriate string given the name</returns>
        internal string GetStringValue(ResourceManager native, string stringName)
        {
            string s;
            // The customized value wins even when it is empty. Only a missing key (null) falls
            // through to the resource manager.
            if (GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)[stringName] != null)
            {
                s = GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)[stringName];
            }
            else
            {
                s = native.GetString(stringName);
            }
            return s;
        }

        /// <summary>The string value of a label (see GetStringValue) without its trailing colon, for
        /// text that puts its own separator after the label.</summary>
        internal string GetRidOfColon(ResourceManager native, string stringName)
        {
            string s = GetStringValue(native, stringName);
            return s == null ? s : s.TrimEnd().TrimEnd(':');
        }

        /// <summary>Gets the appropriate collection of customized shared strings given the address book and user ID.</summary>
        /// <param name="addrBookKey">Filter by the given address book.</param>
        /// <param name="userId">Filter by the given User ID.</param>
        /// <returns>The Name Value Collection that matches the given criteria</returns>
        internal static NameValueCollection GetCustomizedSharedStrings(string addrBookKey, string userId)
        {
            // A null or empty address book key always returns the one shared static collection.
            // Callers must not add entries to it expecting per-book scope.
            if (string.IsNullOrEmpty(addrBookKey))
                return m_DummyCustomizedSharedStrs;

            string lookupStr = addrBookKey;
            string s = addrBookKey + ar.coe(17522) + userId;

            // The dictionary is shared by all instances across threads, so every lookup and insert
            // happens under this lock.
            Monitor.Enter(m_CustomizedSharedStrDict);
            // The per-user entry is used only if it was already stored. Otherwise the
            // address-book-wide entry is used, and it is never created for the user key here.
            if (!string.IsNullOrEmpty(userId))
            {
                if (m_CustomizedSharedStrDict.ContainsKey(s))
                {
                    lookupStr = s;
                }
            }
            // A missing address-book entry is created empty, so later calls for the same key
            // return the same collection instance.
            if (!m_CustomizedSharedStrDict.ContainsKey(lookupStr))
            {
                m_CustomizedSharedStrDict.Add(lookupStr, new NameValueCollection());
            }
            NameValueCollection soughtNvc = (m_CustomizedSharedStrDict[lookupStr]);
            Monitor.Exit(m_CustomizedSharedStrDict);
            return soughtNvc;
        }

        /// <summary>Sets the appropriate collection of customized shared strings given the address book and user ID.</summary>
        /// <param name="addrBookKey">Index by the given address book.</param>
        /// <param name="userId">Index by the given User ID.</param>
        /// <param name="nvc">The name value collection to set.</param>
        internal static void SetCustomizedSharedStrings(string addrBookKey, string userId, NameValueCollection nvc)
        {
            // With no address book key the collection is not stored at all, and readers keep
            // getting the shared empty collection.
            if (string.IsNullOrEmpty(addrBookKey))
                return;

            string lookupStr = addrBookKey;

            // A non-empty user id stores the collection under the combined book-plus-user key and
            // leaves the address-book-wide entry untouched.
            if (!string.IsNullOrEmpty(userId))
            {
                string s = addrBookKey + ar.coe(17522) + userId;

                Monitor.Enter(m_CustomizedSharedStrDict);

                if (m_CustomizedSharedStrDict.ContainsKey(s))
                {
                    // clear out the NameValueCollection if the key exists. (Replace the key with a new set of values in that key)
                    m_CustomizedSharedStrDict.Remove(s);
                }
                // The caller's collection is stored as given, so later changes the caller makes to
                // it are visible to every reader.
                m_CustomizedSharedStrDict.Add(s, nvc);
                Monitor.Exit(m_CustomizedSharedStrDict);
            }
            else
            {
                // userId is empty.  But do set the NameValueCollection with a dictionary key made up of the addrBookKey.
                string lookupAddrBookKeyIfNoUserId = addrBookKey;

                Monitor.Enter(m_CustomizedSharedStrDict);

                if (m_CustomizedSharedStrDict.ContainsKey(lookupAddrBookKeyIfNoUserId))
                {
                    m_CustomizedSharedStrDict.Remove(lookupAddrBookKeyIfNoUserId);
                }
                // With no user id the collection replaces the address-book-wide entry, which every
                // user of that book without a personal entry falls back to.
                m_CustomizedSharedStrDict.Add(lookupAddrBookKeyIfNoUserId, nvc);
                Monitor.Exit(m_CustomizedSharedStrDict);
            }
        }

        #endregion Customized Shared String Meta-programming helper methods.

        #region FieldPublic helper methods for checking field equivalency before updating the field.

        /// <summary>Method for doing inequality checks of type byte and updating the given out param should 
        /// the value of the passed in value a and b not be equal.</summary>
        /// <param name="a">Byte Value #1</param>
        /// <param name="b">Byte Value #2</param>
        /// <param name="changed">Out parameter to update should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicEqual(byte a, byte b, ref bool changed)
        {
            // Returns true when the values differ. The name suggests the opposite.
            if (a != b)
            {
                // changed is only ever set to true, never reset, so one flag can collect the
                // result of many comparisons.
                changed = true;
                return true;
            }
            return false;
        }

        /// <summary>Method for doing inequality checks of type int and updating the given out param should 
        /// the value of the passed in value a and b not be equal.</summary>
        /// <param name="a">Integer Value #1</param>
        /// <param name="b">Integer Value #2</param>
        /// <param name="changed">Out parameter to update should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicEqual(int a, int b, ref bool changed)
        {
            if (a != b)
            {
                changed = true;
                return true;
            }
            return false;
        }

        /// <summary>Method for doing inequality checks of type float and updating the given out param should 
        /// the value of the passed in value a and b not be equal.</summary>
        /// <param name="a">Float Value #1</param>
        /// <param name="b">Float Value #2</param>
        /// <param name="changed">Out parameter to update should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicEqual(float a, float b, ref bool changed)
        {
            if (a != b)
            {
                changed = true;
                return true;
            }
            return false;
        }

        /// <summary>Method for doing inequality checks of type double and updating the given out param should 
        /// the value of the passed in value a and b not be equal.</summary>
        /// <param name="a">Double Value #1</param>
        /// <param name="b">Double Value #2</param>
        /// <param name="changed">Out parameter to update should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicEqual(double a, double b, ref bool changed)
        {
            // NaN never equals itself, so a NaN value always reports a change.
            if (a != b)
            {
                changed = true;
                return true;
            }
            return false;
        }

        /// <summary>Method for doing inequality checks of type bool and updating the given out param should 
        /// the value of the passed in value a and b not be equal.</summary>
        /// <param name="a">Boolean Value #1</param>
        /// <param name="b">Boolean Value #2</param>
        /// <param name="changed">Out parameter to update should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicEqual(bool a, bool b, ref bool changed)
        {
            if (a != b)
            {
                changed = true;
                return true;
            }
            return false;
        }

        /// <summary>Method for doing inequality checks of type string and updating the given out param should 
        /// the value of the passed in value a and b not be equal.</summary>
        /// <param name="a">String Value #1</param>
        /// <param name="b">String Value #2</param>
        /// <param name="changed">Out parameter to update should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicEqual(string a, string b, ref bool changed)
        {
            // A full length date time value is compared against a shorter one by padding the shorter one first.
            if ((a.Length == 23) && (b.Length < 23))
            {
                // A 23-character value is compared with a shorter one only when the shorter one
                // has at least 10 characters and the longer one has the expected separator
                // characters at positions 4, 7, 10, 13 and 16; otherwise the ordinary comparison
                // below applies.
                if ((b.Length > 9) &&
                    (0 == (a.ToCharArray().GetValue(4).ToString().CompareTo(ar.coe(23373)))) &&
                    (0 == (a.ToCharArray().GetValue(7).ToString().CompareTo(ar.coe(23373)))) &&
                    ((a.Length < 11) || (0 == (a.ToCharArray().GetValue(10).ToString().CompareTo(ar.coe(23521))))) &&
                    ((a.Length < 14) || (0 == (a.ToCharArray().GetValue(13).ToString().CompareTo(ar.coe(23363))))) &&
                    ((a.Length < 17) || (0 == (a.ToCharArray().GetValue(16).ToString().CompareTo(ar.coe(23363))))))
                {
                    // The shorter value is filled out to 23 characters from the fixed template,
                    // starting at its own length minus 10. For example, a 16-character b takes 7
                    // characters from template index 6. The template therefore needs at least 13
                    // characters.
                    string paddedB = b + ar.coe(23477).Substring(b.Length - 10, 23 - b.Length);
                    // Only the first 16 characters are compared, so anything from position 16
                    // onward never counts as a change here.
                    if (0 == a.Substring(0, 16).CompareTo(paddedB.Substring(0, 16)))
                        return false;
                    else
                    {
                        changed = true;
                        return true;
                    }
                }
            }

            // string.CompareTo uses a culture-sensitive comparison. A null b is treated as less
            // than a, and a null a throws.
            if (0 == a.CompareTo(b))
                return false;

            // When both values are 19 or 23 characters long and carry the separators at positions
            // 4, 7, 10, 13 and 16 in both, only the first 19 characters decide. A 23-character
            // value therefore equals its 19-character prefix.
            if (((a.Length == 19) || (a.Length == 23)) &&
                ((b.Length == 19) || (b.Length == 23)) &&
                (0 == (a.ToCharArray().GetValue(4).ToString().CompareTo(ar.coe(23373)))) &&
                (0 == (b.ToCharArray().GetValue(4).ToString().CompareTo(ar.coe(23373)))) &&
                (0 == (a.ToCharArray().GetValue(7).ToString().CompareTo(ar.coe(23373)))) &&
                (0 == (b.ToCharArray().GetValue(7).ToString().CompareTo(ar.coe(23373)))) &&
                (0 == (a.ToCharArray().GetValue(10).ToString().CompareTo(ar.coe(23521)))) &&
                (0 == (b.ToCharArray().GetValue(10).ToString().CompareTo(ar.coe(23521)))) &&
                (0 == (a.ToCharArray().GetValue(13).ToString().CompareTo(ar.coe(23363)))) &&
                (0 == (b.ToCharArray().GetValue(13).ToString().CompareTo(ar.coe(23363)))) &&
                (0 == (a.ToCharArray().GetValue(16).ToString().CompareTo(ar.coe(23363)))) &&
                (0 == (b.ToCharArray().GetValue(16).ToString().CompareTo(ar.coe(23363)))))
            {
                if (0 == a.Substring(0, 19).CompareTo(b.Substring(0, 19)))
                    return false;
                else
                {
                    changed = true;
                    return true;
                }
            }
            else
            {
                // Any other difference in text counts as a change.
                changed = true;
                return true;
            }
        }

        /// <summary>Checks to see if the date value a is the same as b.</summary>
        /// <param name="a">Int value.</param>
        /// <param name="b">Int value to compare against a.</param>
        /// <param name="changed">Set to true should a and b not be equal.</param>
        /// <returns>true, if a and b differ; false, otherwise.</returns>
        internal bool FieldPublicDateEqual(int a, int b, ref bool changed)
        {
            // Same contract as the other comparisons: returns true and sets changed when the
            // values differ.
            if (a != b)
            {
                changed = true;
                return true;
            }
            return false;
        }

        #endregion FieldPublic helper methods for checking field equivalency before updating the field.

        internal static int GetTableNumberFromFieldObjectNameStatic(string objectName, bool isSchedPctLkup)
        {
            // Returns the enum's numeric value, including the value of INVALIDABCODE when no match
            // is found.
            return (int)GetEnumTableNameFromFieldObjectNameStatic(objectName, isSchedPctLkup);
        }

        internal static enumAbTableName GetEnumTableNameFromFieldObjectNameStatic(string objectName, bool isSchedPctLkup)
        {
            // default to junk

            enumAbTableName rc = enumAbTableName.INVALIDABCODE;

            // Lookups flagged as scheduled-percent lookups always map to INVALIDABCODE.
            if (isSchedPctLkup)
                return rc;

            // The do/while(false) loop lets each match break out, so the first matching object
            // name wins and the order of the checks matters.
            do
            {
                MxKey mxk = new MxKey(objectName);

                if ((mxk.IsForObject(ar.coe(19318))) ||
                    (mxk.IsForObject(ar.coe(17532))) ||
                    (mxk.IsForObject(ar.coe(17420))) ||
                    (mxk.IsForObject(ar.coe(17412))))
                {
                    rc = enumAbTableName.COMPANIES;
                    break;
                }

                if (mxk.IsForObject(ar.coe(19326)))
                {
                    rc = enumAbTableName.PEOPLE;
                    break;
                }

                if (mxk.IsForObject(ar.coe(19210)))
                {
                    rc = enumAbTableName.OPPORTUNITIES;
                    break;
                }

                if (mxk.IsForObject(ar.coe(23504)))
                {
                    rc = enumAbTableName.EVENTS;
                    break;
                }

                if (mxk.IsForObject(ar.coe(19219)))
                {
                    rc = enumAbTableName.ADDRESSES;
                    break;
                }

                if (mxk.IsForObject(ar.coe(23069)))
                {
                    rc = enumAbTableName.NOTES;
                    break;
                }

                if (mxk.IsForObject(ar.coe(23077)) || mxk.IsForObject(ar.coe(23089)))
                {
                    rc = enumAbTableName.MESSAGES;
                    break;
                }

                if (mxk.IsForObject(ar.coe(22991)))
                {
                    rc = enumAbTableName.CONTRACT;
                    break;
                }

                if (mxk.IsForObject(ar.coe(23009)))
                {
                    rc = enumAbTableName.INVOICES;
                    break;
                }

                if (mxk.IsForObject(ar.coe(23021)))
                {
                    rc = enumAbTableName.GROUP;
                    break;
                }

                if (mxk.IsForObject(ar.coe(23034)))
                {
                    rc = enumAbTableName.UDFS;
                    break;
                }

                if (mxk.IsForObject(ar.coe(22913)))
                {
                    rc = enumAbTableName.TASKS;
                    break;
                }
                // An object name that matches none of the checks stays INVALIDABCODE.
                break;
            }
            while (false);

            return rc;
        }

        /// <summary>
        /// Returns the correct string value public static string ResourceName from the resource file
        /// </summary>
        /// <param name="themeCustomGetString">
        /// the customized values of strings retrieved usually from the CustomizedSharedStrings 
        /// method
        /// </param>
        /// <param name="nativeResources">
        /// The default strings 
        /// </param>
        /// <param name="alternateNativeResources">
        /// if the native resources manager fails, will try the alternate resources
        /// </param>
        /// <param name="ResourceName">
        /// the resource name of interest
        /// </param>
        /// <returns>
        /// the string matched in the resource manager for the resource name requested
        /// </returns>
        internal static string FindLabelString(NameValueCollection themeCustomGetString, System.Resources.ResourceManager nativeResources, System.Resources.ResourceManager alternateNativeResources, string ResourceName)
        {
            string retStr;
            string currentStr;


            try
            {
                if (ResourceName.Length == 0)
                    return "";

                // Only resource names that begin with the fixed prefix get a label. Every other
                // name, including one that is shorter than the prefix, gets an empty label.
                if (!ResourceName.StartsWith(ar.coe(22918)))
                    return "";

                // A customized value takes precedence over both resource managers, even when it is
                // an empty string. Only a missing key (null) falls through.
                if (themeCustomGetString != null)
                {
                    currentStr = themeCustomGetString[ResourceName];
                    if (currentStr != null)
                    {
                        retStr = currentStr;
                        return retStr;
                    }
                }


                // When an alternate manager is present it is tried first, and the native manager
                // is consulted only if the alternate one has no entry for the name.
                if (alternateNativeResources != null)
                {
                    if (alternateNativeResources.GetString(ResourceName) != null)
                    {
                        string res = alternateNativeResources.GetString(ResourceName);
                        if (res == null)
                        {
                            // Not localized!
                            retStr = "";
                        }
                        else
                            retStr = res;
                    }
                    else if (nativeResources != null)
                    {
                        string res = nativeResources.GetString(ResourceName);
                        if (res == null)
                        {
                            // Not localized!
                            retStr = "";
                        }
                        else
                            retStr = res;
                    }
                    else
                    {
                        retStr = "";
                    }
                    return retStr;
                }
                else if (nativeResources != null)
                {
                    string res = nativeResources.GetString(ResourceName);
                    if (res == null)
                    {
                        // Not localized!
                        retStr = "";
                    }
                    else
                        retStr = res;
                }
                else
                {
                    retStr = "";
                }
                return retStr;
            }
            catch (Exception)
            {
                // Any failure, including a null ResourceName or a missing resource set, yields an
                // empty label instead of an exception, so one bad field cannot stop label
                // population for the rest of the list.
                return "";
            }
        }
        // The key of an address book: its database and database server, in the two values of the key.
        internal static void MakeKeyForAddressBook(MxKey key, string databaseName, string databaseServer)
        {
            key.ObjectName = AddressBookKeyObjectName;
            key.Value = databaseName + MxKey.DELIM + databaseServer;
        }

        // The key of the address book a connection of the host works on.
        internal static string GetAddressBookKeyFromConnectionId(BridaTix.IMaHost ma, string conId)
        {
            object database = null;
            object server = null;
            ma.GetConnectionDatabase(conId, out database);
            ma.GetConnectionDbServer(conId, out server);
            return AddressBook.GenerateAddressBookKey(Convert.ToString(database), Convert.ToString(server));
        }

        // Each answers the address book key of a connection.
        internal static string GetDatabaseName(BridaTix.IMaHost ma, string conId) { return GetAddressBookKeyFromConnectionId(ma, conId); }
        internal static string GetLoggedInUserUserID(BridaTix.IMaHost ma, string conId) { return GetAddressBookKeyFromConnectionId(ma, conId); }

        // The customized shared strings of an address book and user.
        internal static NameValueCollection GetCustomLabels(string addrBookKey, string userId) { return GetCustomizedSharedStrings(addrBookKey, userId); }

        /// <summary>
        /// The entity type number of the record a parent key points at, the inverse of
        /// Appointment.ComposeParentKeys: 1 address book entry, 2 opportunity, 3 campaign, 5 case,
        /// 19 lead. A key of any other kind gives 0, or 1 when bDefaultToAddressBook is set.
        /// </summary>
        internal static int GetEntityTypeFromKey(string sKey, bool bDefaultToAddressBook)
        {
            MxKey key = new MxKey(sKey ?? "");
            if (key.IsForObject("ADDRESSBOOK") || key.IsForObject("ClientBook") || key.IsForObject("ProspectBook") || key.IsForObject("EmployeeBook")
                || key.IsForObject(GetClassName(MxObjectType.MX_CONTACT)) || key.IsForObject(GetClassName(MxObjectType.MX_AB_ENTRY))
                || key.IsForObject(GetClassName(MxObjectType.MX_ADDRESS)) || key.IsForObject(GetClassName(MxObjectType.MX_INDIVIDUALCONTACT)))
                return 1;
            if (key.IsForObject(ar.coe(19326)))
                return 2;
            if (key.IsForObject(ar.coe(19210)))
                return 3;
            if (key.IsForObject(ar.coe(19219)))
                return 5;
            if (key.IsForObject("LeadBook"))
                return 19;
            return bDefaultToAddressBook ? 1 : 0;
        }
        // These forward to GetEntityTypeFromKey.
        internal static int GetEntityTypeFromMxKey(string sKey, bool bDefaultToAddressBook) { return GetEntityTypeFromKey(sKey, bDefaultToAddressBook); }
        internal static int RelationTypeFromKey(string sKey, bool bDefaultToAddressBook) { return GetEntityTypeFromKey(sKey, bDefaultToAddressBook); }
        internal static int WidgetKeyToForeignAccessTypeForAddressBook(string sKey, bool bDefaultToAddressBook) { return GetEntityTypeFromKey(sKey, bDefaultToAddressBook); }

        internal const string AddressBookKeyObjectName = "AddressBook";

        // Constants the callers use: each holds its own name.
        internal const string MX_DEFAULT_ID = "MX_DEFAULT_ID";
        internal const string MX_KEY_SEPARATOR = MxKey.DELIM;
        internal const string NEVER_PUBLISHED_FIELD_LABEL = "NEVER_PUBLISHED_FIELD_LABEL";
    }
}
