/*
 * Records one field's old and new value and turns it into a log or email line, using format
 * strings from the "MetaValrariaTools.CommonStrings" resources. A constructor captures the values
 * and Update can replace the new value later. IsChanged compares the two values. ToString picks a
 * format by type id, by which of the two values are empty, by the hide flag and by the email flag.
 * ToString(bool) can overwrite an empty old or new value with the resource placeholder text, so
 * calling it before IsChanged can change that method's result.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;

namespace Valraria.Data
{
    /// <summary>
    /// The IDisposable members hold no resources; they follow the standard pattern so derived
    /// classes can override Dispose(bool).
    /// </summary>
    public class LogChange : IDisposable
    {
        #region <methods>

        #region <public>
        /// <summary>
        /// Convert to string
        /// </summary>
        /// <param name="forEmail">Include email friendly info</param>
        /// <returns>string to log or email on</returns>
        public virtual string ToString(bool forEmail)
        {
            // A new ResourceManager is built on every call and bound to the assembly of the
            // runtime type, so a subclass in another assembly must carry the same resource base
            // name.
            ResourceManager resxStrings = new ResourceManager("MetaValrariaTools.CommonStrings", this.GetType().Assembly);

            string sFormat;
            // Type ids above 60000 skip the empty/non-empty branching below and always use the
            // three-argument header format, ignoring forEmail and the hide flag.
            if (m_udfTypeId > 60000)
            {
                // With no associated object the strings come straight from the resource set;
                // otherwise they are fetched with the same key through that object's
                // GetStringValue.
                MxAbObject AbObj = m_objUDF;
                string sTmpFormat;
                if (AbObj == null)
                {
                    // The resource text stores line breaks as the two characters backslash and n,
                    // which are turned into real newlines here.
                    sTmpFormat = resxStrings.GetString("UdfChangeHeader").Replace("\\n", "\n");
                    // Empty values are overwritten in the fields themselves, not in locals, so
                    // IsChanged later compares the placeholder text; e.g. old "" and new "5"
                    // become placeholder and "5".
                    if (m_sOld.Length <= 0)
                    {
                        m_sOld = resxStrings.GetString("LogChangesEmptyValue");
                    }
                    if (m_sNew.Length <= 0)
                    {
                        m_sNew = resxStrings.GetString("LogChangesEmptyValue");
                    }
                }
                else
                {
                    sTmpFormat = AbObj.GetStringValue(resxStrings, "UdfChangeHeader").Replace("\\n", "\n");
                    if (m_sOld.Length <= 0)
                    {
                        m_sOld = AbObj.GetStringValue(resxStrings, "LogChangesEmptyValue");
                    }
                    if (m_sNew.Length <= 0)
                    {
                        m_sNew = AbObj.GetStringValue(resxStrings, "LogChangesEmptyValue");
                    }
                }
                // Arguments are {0} field name, {1} old value and {2} new value.
                return string.Format(sTmpFormat, m_sFieldName, m_sOld, m_sNew);
            }


            // The remaining cases depend on which values are set: both set uses the NotExists
            // formats, only old set uses the plain formats, only new set uses the Delete formats,
            // and both empty returns an empty string.
            if (m_sOld.Length > 0)
            {
                if (m_sNew.Length > 0)
                {
                    // In format selection forEmail takes precedence over the hide flag, while the
                    // hide flag still decides how many arguments are passed below.
                    MxAbObject AbObj = m_objUDF;
                    if (AbObj == null)
                    {
                        if (m_bHideFieldValue)
                        {
                            if (forEmail)
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatForEmailNotExists");
                            }
                            else
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatHideNotExists");
                            }
                        }
                        else
                        {
                            if (forEmail)
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatForEmailNotExists");
                            }
                            else
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatNotExists");
                            }
                        }
                    }
                    else
                    {
                        if (m_bHideFieldValue)
                        {
                            if (forEmail)
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatForEmailNotExists"); 
                            }
                            else
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatHideNotExists"); 
                            }
                        }
                        else
                        {
                            if (forEmail)
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatForEmailNotExists"); 
                            }
                            else
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatNotExists"); 
                            }
                        }
                    }
                    // When hidden, only the field name is passed as {0}, so any format chosen
                    // here, including the email one, must not reference {1} or {2}, or
                    // string.Format throws FormatException.
                    if (m_bHideFieldValue)
                    {
                        return string.Format(sFormat, m_sFieldName);
                    }
                    else
                    {
                        return string.Format(sFormat, m_sFieldName, m_sOld, m_sNew);
                    }
                }
                else
                {
                    MxAbObject AbObj = m_objUDF;
                    if (AbObj == null)
                    {
                        if (m_bHideFieldValue)
                        {
                            if (forEmail)
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatForEmail"); 
                            }
                            else
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatHide"); 
                            }
                        }
                        else
                        {
                            if (forEmail)
                            {
                                sFormat = resxStrings.GetString("LogChangesFormatForEmail"); 
                            }
                            else
                            {
                                sFormat = resxStrings.GetString("LogChangesFormat"); 
                            }
                        }
                    }
                    else
                    {
                        if (m_bHideFieldValue)
                        {
                            if (forEmail)
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatForEmail"); 
                            }
                            else
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatHide"); 
                            }
                        }
                        else
                        {
                            if (forEmail)
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatForEmail"); 
                            }
                            else
                            {
                                sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormat"); 
                            }
                        }
                    }
                    if (m_bHideFieldValue)
                    {
                        return string.Format(sFormat, m_sFieldName);
                    }
                    else
                    {
                        // Only the old value is passed, as {1}.
                        return string.Format(sFormat, m_sFieldName, m_sOld);
                    }
                }
            }
            else if (m_sNew.Length > 0)
            {
                MxAbObject AbObj = m_objUDF;
                if (AbObj == null)
                {
                    if (m_bHideFieldValue)
                    {
                        if (forEmail)
                        {
                            sFormat = resxStrings.GetString("LogChangesFormatForEmailDelete");
                        }
                        else
                        {
                            sFormat = resxStrings.GetString("LogChangesFormatHideDelete");
                        }
                    }
                    else
                    {
                        if (forEmail)
                        {
                            sFormat = resxStrings.GetString("LogChangesFormatForEmailDelete");
                        }
                        else
                        {
                            sFormat = resxStrings.GetString("LogChangesFormatDelete");
                        }
                    }
                }
                else
                {
                    if (m_bHideFieldValue)
                    {
                        if (forEmail)
                        {
                            sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatForEmailDelete"); 
                        }
                        else
                        {
                            sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatHideDelete"); 
                        }
                    }
                    else
                    {
                        if (forEmail)
                        {
                            sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatForEmailDelete"); 
                        }
                        else
                        {
                            sFormat = AbObj.GetStringValue(resxStrings, "LogChangesFormatDelete"); 
                        }
                    }
                }
                if (m_bHideFieldValue)
                {
                    return string.Format(sFormat, m_sFieldName);
                }
                else
                {
                    // Only the new value is passed, as {1}.
                    return string.Format(sFormat, m_sFieldName, m_sNew);
                }
            }
            // Reached only when both the old and the new value are empty.
            return "";
        }

        /// <summary>
        /// String representation of this object. Defaults to change format without email headers.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the log wording, not the email wording.
            return ToString(false);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sUserName">Name of User</param>
        /// <param name="sFieldName">UDF Name</param>
        /// <param name="sOld">Original Value</param>
        /// <param name="sNew">New Value</param>
        /// <param name="udfTypeId">Native MW Type ID</param>
        /// <param name="abobject">Associated object</param>
        /// <param name="hideFieldValue">Hide field value in log and email - by default false</param>
        public LogChange(string sUserName, string sFieldName, string sOld, string sNew, int udfTypeId, MxAbObject abobject, bool hideFieldValue)
        {
            m_sUserName = sUserName;
            // Calling ToString on each string argument makes a null field name, old value or new
            // value throw NullReferenceException; the user name is stored as given and may be
            // null.
            m_sFieldName = sFieldName.ToString();
            m_sOld = sOld.ToString();
            m_sNew = sNew.ToString();
            m_udfTypeId = udfTypeId;
            m_objUDF = abobject;
            m_bHideFieldValue = hideFieldValue;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sUserName">Name of User</param>
        /// <param name="sFieldName">UDF Name</param>
        /// <param name="sOld">Original Value</param>
        /// <param name="sNew">New Value</param>
        /// <param name="udfTypeId">Native MW Type ID</param>
        /// <param name="abobject">Associated object</param>
        public LogChange(string sUserName, string sFieldName, string sOld, string sNew, int udfTypeId, MxAbObject abobject)
        {
            // Same as the full constructor, with the hide flag set to false.
            m_sUserName = sUserName;
            m_sFieldName = sFieldName.ToString();
            m_sOld = sOld.ToString();
            m_sNew = sNew.ToString();
            m_udfTypeId = udfTypeId;
            m_objUDF = abobject;
            m_bHideFieldValue = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sUserName">Name of User</param>
        /// <param name="sFieldName">UDF Name</param>
        /// <param name="sOld">Original Value</param>
        /// <param name="sNew">New Value</param>
        /// <param name="udfTypeId">Native MW Type ID</param>
        public LogChange(string sUserName, string sFieldName, string sOld, string sNew, int udfTypeId)
        {
            // Same as above with no associated object, so ToString reads its formats from the
            // resources directly.
            m_sUserName = sUserName;
            m_sFieldName = sFieldName.ToString();
            m_sOld = sOld.ToString();
            m_sNew = sNew.ToString();
            m_udfTypeId = udfTypeId;
            m_objUDF = null;
            m_bHideFieldValue = false;
        }
        /// <summary>
        /// Update new value
        /// </summary>
        /// <param name="sNew">New value</param>
        public void Update(string sNew)
        {
            // Only the new value changes; the old value stays as captured. A null argument throws
            // NullReferenceException.
            m_sNew = sNew.ToString();
        }

        /// <summary>
        /// Returns True if the udif was changed, false if v/v
        /// </summary>
        /// <returns>True if the udif was changed, false if v/v</returns>
        public bool IsChanged()
        {
            // string.CompareTo is culture-sensitive, so two strings the current culture sorts as
            // equal count as unchanged; e.g. "10" and "10" give 0 and so false, while "10" and
            // "11" give true.
            return (0 != m_sOld.CompareTo(m_sNew)) ? true : false;
        }
        #endregion <public>

        #region <protected>

        /// <summary>
        /// Empty because this class holds no disposable state; overrides may release their own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// IDisposable.Dispose
        /// </summary>
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);

        }

        #endregion <protected>

        #endregion <methods>

        #region <members>
        private string m_sUserName;
        private string m_sFieldName;
        private string m_sOld;
        private string m_sNew;
        /// <summary>
        /// When null, ToString uses plain resource lookups; otherwise strings are read through this
        /// object.
        /// </summary>
        private MxAbObject m_objUDF;
        /// <summary>
        /// Compared against 60000 in ToString to choose the header format.
        /// </summary>
        private int m_udfTypeId;
        /// <summary>
        /// When true, ToString passes only the field name, so the values stay out of log and email
        /// text.
        /// </summary>
        private bool m_bHideFieldValue;

        #endregion <members>
    }

}
