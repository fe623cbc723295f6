using System;
using System.Globalization;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text;

namespace Valraria.Data
{
    /// <summary>
    /// Presents a database string type field
    /// </summary>
    [Serializable()]
    public class MxString : MxField
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="FieldName">The field name used to identify this field</param>
        /// <param name="ResourceId">The ID of the resource entry used to describe this field</param>
        /// <param name="MinimumLength">The minimum length value can have before an exception is thrown in value</param>
        /// <param name="MaximumCharacters">The maximum length value can have before an exception is thrown in value</param>
        /// <param name="Modifiable">if set to false, Value property cannot be modified</param>
        public MxString(String FieldName,
            String ResourceId,
            Int32 MinimumLength,
            Int32 MaximumCharacters,
            [MarshalAs(UnmanagedType.U1)]
            Boolean Modifiable)
        {
            bool bSucceeded = false;
            try
            {
                m_sFieldName = FieldName;
                m_sFieldLabel = "";
                m_bModifiable = Modifiable;
                m_bMandatory = false;
                m_bOptionListExclusive = false;
                m_iOptionListId = 0;
                m_iOptionListVariable = 0;
                m_sResourceId = ResourceId;

                m_sValue = "";

                m_iMinimumLength = MinimumLength;
                m_iMaximumLength = MaximumCharacters;

                bSucceeded = true;
            }
            finally
            {
                // If any assignment throws, the base is disposed before the exception leaves the
                // constructor.
                if (!bSucceeded)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Checks the argument value property with the candidate value for limits set
        /// by this instance. Throw MxStringCheckCharacterCountException if the candidate is out fo limits
        /// </summary>
        /// <param name="sNewValue">The value to check before</param>
        private void checkAndSetValue(String sNewValue)
        {
            bool bResult;
            int iValue;
            System.Text.StringBuilder sbMessage;
            MxKey oKey;
            bool bKeyValid, bIsGroupKey, bIsUserKey;
            // Assigning the current value again returns before any check, so it succeeds even on
            // an unmodifiable field. A null new value throws once its Length is read.
            iValue = (m_sValue.CompareTo(sNewValue));
            if (0 == iValue)
                return;
            // checkModifiable is reached only when the field is unmodifiable, and it always throws
            // there.
            bResult = this.Modifiable;
            if (false == bResult)
            {
                checkModifiable();
            }

            iValue = sNewValue.Length;
            // Both bounds are inclusive. With a range of 2..10, lengths 2 and 10 are accepted and
            // 1 and 11 throw.
            bResult = m_iMinimumLength <= iValue;
            if (false == bResult)
            {
                sbMessage = new System.Text.StringBuilder();

                sbMessage.Append(this.InternalFieldName);
                sbMessage.Append(" (must be in the range [");
                iValue = m_iMinimumLength;
                sbMessage.Append(iValue.ToString());
                sbMessage.Append("..");
                iValue = m_iMaximumLength;
                sbMessage.Append(iValue.ToString());
                sbMessage.Append("] Characters)");

                throw new MxStringCheckCharacterCountException(sbMessage.ToString());
            }

            iValue = sNewValue.Length;
            bResult = m_iMaximumLength >= iValue;
            if (false == bResult)
            {
                sbMessage = new System.Text.StringBuilder();

                sbMessage.Append(this.InternalFieldName);
                sbMessage.Append(" (must be in the range [");
                iValue = m_iMinimumLength;
                sbMessage.Append(iValue.ToString());
                sbMessage.Append("..");
                iValue = m_iMaximumLength;
                sbMessage.Append(iValue.ToString());
                sbMessage.Append("] Characters)");

                throw new MxStringCheckCharacterCountException(sbMessage.ToString());
            }

            // The key-type check runs only for non-empty values, so an empty string passes when
            // MinimumCharacters is 0.
            iValue = sNewValue.Length;
            bResult = 0 < iValue;
            if (bResult)
            {
                if (m_bMustBeUserKey || m_bMustBeUserOrGroupKey)
                {
                    oKey = new MxKey(sNewValue);
                    bIsUserKey = oKey.IsForObject(MxKey.USER_TAG);
                    bIsGroupKey = oKey.IsForObject(MxKey.GROUP_TAG);
                    bKeyValid = true;
                    // Fails when a user key is required and this is not one, or when a
                    // user-or-group key is required and this is neither. A key that does not parse
                    // has an empty object name and so always fails.
                    if ((m_bMustBeUserKey && false == bIsUserKey) || (m_bMustBeUserOrGroupKey && (false == bIsUserKey && false == bIsGroupKey)))
                        bKeyValid = false;
                    if (null != oKey)
                        oKey.Dispose();

                    if (false == bKeyValid)
                    {
                        throw new MxKeyTypeException(sNewValue);
                    }
                }
            }

            // The value is stored only after every check has passed, so a rejected value leaves
            // the old one in place.
            m_sValue = sNewValue;
            return;
        }



        #region IDisposable Members

        /// <summary>
        /// Clean up resources used by this instance
        /// </summary>
        /// <param name="disposing">Set to true if called by user software, false if called from the destructor</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    doFinalize();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #endregion

        /// <summary>
        /// Prevent direct use of this property, but use by derived classes to get the 
        /// backing value (this improves performance and get rid of possible
        /// MxStringCheckCharacterCountException in derived classes when length property is 
        /// not set to default
        /// </summary>
        internal String ValueNoCheck
        {
            // Skips the length, modifiable and key checks entirely.
            set { m_sValue = value; }
        }

        /// <summary>Puts the value back to the empty string the constructor starts with.</summary>
        internal void Initialize()
        {
            m_sValue = "";
        }

        /// <summary>A plain string has no composite parts to copy: the value is saved as it is.</summary>
        internal void PrepareForSave()
        {
        }

        private void doFinalize() { }

        /// <summary>
        /// Returns the string held by this instance as a friendly string 
        /// </summary>
        /// <returns>A comprehensible string containing the value held by this instance</returns>
        public override String ToString()
        {
            return m_sValue;
        }

        /// <summary>
        /// Retrieves a string representation of the value in this MxString
        /// This function ignores both of its parameters.
        /// </summary>
        /// <param name="pCulture">Ignored by this function</param>
        /// <param name="sCurrencyPrefix">Ignored by this function</param>
        /// <returns>String containing the value of this field</returns>
        public override string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix)
        {
            return (m_sValue);
        }

        /// <summary>
        /// Retrieves a string representation of the value in this MxString
        /// </summary>
        /// <returns>String containing the value of this field</returns>
        public override String ToFriendlyString()
        {
            return (m_sValue);
        }

        /// <summary>
        /// Gets or sets the Value of this instance. 
        /// </summary>
        /// <exception cref="MxStringCheckCharacterCountException">Thrown if you try to set this value of this instance 
        /// to a value that causes the value to be smaller than what has been set in MinimumCharacters or larget than
        /// what has been set in MaximumCharacters property</exception>
        /// <exception cref="MxModifiableFieldException">Thrown if this instance has been marked as unmofifiable. If you need to set the Modifiable property to false,
        /// do that after the value property has been set</exception>
        public String Value
        {
            get { return m_sValue; }
            set { checkAndSetValue(value); }
        }

        /// <summary>
        /// Returns true if the value store in this instance is null
        /// </summary>
        override public bool IsNull
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // An empty string counts as null.
                if (null == m_sValue) return true;
                if (0 == m_sValue.Length)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Minimum characters this instance Value can have before an MxStringCheckCharacterCountException is thrown.
        /// Set during construction of instance and cannot be changed afterwards
        /// </summary>
        public int MinimumCharacters
        {
            get { return m_iMinimumLength; }
        }

        /// <summary>
        /// Maximum characters this instance Value can have before an MxStringCheckCharacterCountException is thrown.
        /// Set during construction of instance and cannot be changed afterwards
        /// </summary>
        public int MaximumCharacters
        {
            get { return m_iMaximumLength; }
        }

        /// <summary>
        /// Checks if a user key is needed for this field. If a user key is needed, a
        /// MxKeyTypeException will be thrown when a different kind of MxKey is
        /// assigned to Value.
        /// </summary>
        public bool MustBeUserKey
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bMustBeUserKey; }
        }

        /// <summary>
        /// Checks if a user or group key is needed for this field. If it is needed, a
        /// MxKeyTypeException will be thrown when a different kind of MxKey is
        /// assigned to Value.
        /// </summary>
        public bool MustBeUserOrGroupKey
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bMustBeUserOrGroupKey; }
        }

        internal String m_sValue;
        internal Int32 m_iMinimumLength;
        internal Int32 m_iMaximumLength;
        internal Boolean m_bMustBeUserKey;
        internal Boolean m_bMustBeUserOrGroupKey;

        /// <summary>Gives the field the shortest value its range allows (MinimumCharacters spaces).</summary>
        internal void SetValueToMinimumValue()
        {
            m_sValue = new string(' ', m_iMinimumLength);
        }

        /// <summary>Throws, as a too short assignment does, when the value is shorter than the field's minimum.</summary>
        internal void ValidateRequired()
        {
            if (m_sValue.Length < m_iMinimumLength)
            {
                throw new MxStringCheckCharacterCountException(InternalFieldName + " (must be in the range [" + m_iMinimumLength + ".." + m_iMaximumLength + "] Characters)");
            }
        }
    }
}
