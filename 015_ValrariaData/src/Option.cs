using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    /// <summary>
    /// The Valraria.Data.Option class is the base class for a single option selectable from a <see cref="Valraria.Data.OptionList" />
    /// </summary>
    [Serializable]
    public class Option : MxAbObject
    {
        /// <summary>
        /// The option identifier of the option given by the Valraria data layer
        /// </summary>
        private int m_iOptionListId;

        /// <summary>
        /// The display value of the option
        /// </summary>
        internal string m_sDisplayVal; // non-private - StatusOptions depends on it 

        /// <summary>
        /// The field value of the option
        /// </summary>
        internal string m_sFieldVal; // non-private - StatusOptions depends on it 

        /// <summary>
        /// The sort order of the option
        /// </summary>
        internal string m_sAlternateSortValue; // non-private - Document depends on it 

        /// <summary>
        /// Specifies if the option has been marked as inactive in the option list (Inactive="true")
        /// </summary>
        internal bool m_isInactive;

        /// <summary>
        /// Specifies if the option has been marked as the default in the option list (Default="true")
        /// </summary>
        internal bool m_isDefault;

        /// <summary>
        /// This property may be used to store any arbitrary, user specific data allong with the option.
        /// For Example: In OptionListViewer the corresponding RadioButton is saved as reference for an Option in Tag
        /// </summary>
        internal object m_Tag;

        /// <summary>
        /// Creates an option with the attributes given
        /// </summary>
        /// <param name="iOptionListId">Specifies the option identifier of the option given by the Valraria data layer</param>
        /// <param name="sObjectName">The object name to be used for persistence</param>
        /// <param name="sDisplayValue">The display value for the option</param>
        /// <param name="sFieldValue">The field value of the option</param>
        /// <param name="sAlternateSortValue">The sort order of the option</param>
        /// <param name="isInactive">Specifies if the option has been marked as inactive in the option list (Inactive="true")</param>
        /// <param name="isDefault">Specifies if the option has been marked as the default in the option list (Default="true")</param> 
        public Option(int iOptionListId, string sObjectName, string sDisplayValue, string sFieldValue, string sAlternateSortValue, [MarshalAs(UnmanagedType.U1)] bool isInactive, [MarshalAs(UnmanagedType.U1)] bool isDefault)
        {
            // The flag is set only after every field and the key are assigned, so any exception
            // before that point disposes the base object before the exception leaves the
            // constructor.
            bool initializeSuccessful = false;
            try
            {
                this.m_iOptionListId = iOptionListId;
                this.m_sAlternateSortValue = sAlternateSortValue;
                this.m_sDisplayVal = sDisplayValue;
                this.m_sFieldVal = sFieldValue;
                this.m_isInactive = isInactive;
                this.m_isDefault = isDefault;
                // Unlike the other constructors this one takes the object name as given instead of
                // composing it, so Duplicate keeps a copy's key identical to the source even when
                // the name was not built from the option list id.
                this.m_key.ObjectName = sObjectName;
                // The key value is the field value, not the display value, so lookups by key stay
                // language independent.
                this.m_key.Value = this.m_sFieldVal;
                initializeSuccessful = true;
            }
            finally
            {
                if (!initializeSuccessful)
                {
                    // Only reached when construction failed; a fully built option is never
                    // disposed here.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates an option with the attributes given
        /// </summary>
        /// <param name="iOptionListId">Specifies the option identifier of the option given by the Valraria data layer</param>
        /// <param name="sDisplayValue">The display value for the option</param>
        /// <param name="sFieldValue">The field value of the option</param>
        /// <param name="sAlternateSortValue">The sort order of the option</param>
        /// <param name="isInactive">Specifies if the option has been marked as inactive in the option list (Inactive="true")</param>
        public Option(int iOptionListId, string sDisplayValue, string sFieldValue, string sAlternateSortValue, [MarshalAs(UnmanagedType.U1)] bool isInactive)
        {
            bool initializeSuccessful = false;
            try
            {
                this.m_iOptionListId = iOptionListId;
                this.m_sAlternateSortValue = sAlternateSortValue;
                this.m_sDisplayVal = sDisplayValue;
                this.m_sFieldVal = sFieldValue;
                this.m_isInactive = isInactive;
                this.m_isDefault = false;
                // ComposeKey must run after m_iOptionListId and m_sFieldVal are set, because it
                // reads both.
                this.ComposeKey();
                initializeSuccessful = true;
            }
            finally
            {
                if (!initializeSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates an option with the attributes given
        /// </summary>
        /// <param name="iOptionListId">Specifies the option identifier of the option given by the Valraria data layer</param>
        /// <param name="sDisplayValue">The display value for the option</param>
        /// <param name="sFieldValue">The field value of the option</param>
        /// <param name="isInactive">Specifies if the option has been marked as inactive in the option list (Inactive="true")</param> 
        public Option(int iOptionListId, string sDisplayValue, string sFieldValue, [MarshalAs(UnmanagedType.U1)] bool isInactive)
        {
            bool initializeSuccessful = false;
            try
            {
                this.m_iOptionListId = iOptionListId;
                // An empty sort value is not null, so Compare will sort this option by alternate
                // sort value rather than falling back to the display value.
                this.m_sAlternateSortValue = "";
                this.m_sDisplayVal = sDisplayValue;
                this.m_sFieldVal = sFieldValue;
                this.m_isInactive = isInactive;
                this.m_isDefault = false;
                this.ComposeKey();
                initializeSuccessful = true;
            }
            finally
            {
                if (!initializeSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates an option with the attributes given
        /// </summary>
        /// <param name="iOptionListId">Specifies the option identifier of the option given by the Valraria data layer</param>
        /// <param name="sDisplayValue">The display value for the option</param>
        /// <param name="sFieldValue">The field value of the option</param>
        /// <param name="sAlternateSortValue">The sort order of the option</param>
        public Option(int iOptionListId, string sDisplayValue, string sFieldValue, string sAlternateSortValue)
        {
            bool initializeSuccessful = false;
            try
            {
                this.m_iOptionListId = iOptionListId;
                this.m_sAlternateSortValue = sAlternateSortValue;
                this.m_sDisplayVal = sDisplayValue;
                this.m_sFieldVal = sFieldValue;
                this.m_isInactive = false;
                this.m_isDefault = false;
                this.ComposeKey();
                initializeSuccessful = true;
            }
            finally
            {
                if (!initializeSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates an option with the attributes given
        /// </summary>
        /// <param name="iOptionListId">Specifies the option identifier of the option given by the Valraria data layer</param>
        /// <param name="sDisplayValue">The display value for the option</param>
        /// <param name="sFieldValue">The field value of the option</param>
        public Option(int iOptionListId, string sDisplayValue, string sFieldValue)
        {
            bool initializeSuccessful = false;
            try
            {
                this.m_iOptionListId = iOptionListId;
                // Empty rather than null, so this option takes the alternate sort value branch of
                // Compare.
                this.m_sAlternateSortValue = "";
                this.m_sDisplayVal = sDisplayValue;
                this.m_sFieldVal = sFieldValue;
                this.m_isInactive = false;
                this.m_isDefault = false;
                this.ComposeKey();
                initializeSuccessful = true;
            }
            finally
            {
                if (!initializeSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates an option with the attributes given
        /// </summary>
        /// <param name="iOptionListId">Specifies the option identifier of the option given by the Valraria data layer</param>
        public Option(int iOptionListId)
        {
            bool initializeSuccessful = false;
            try
            {
                this.m_iOptionListId = iOptionListId;
                // With every string empty, the key becomes "M3Option_" plus the id with an empty
                // value.
                this.m_sAlternateSortValue = "";
                this.m_sDisplayVal = "";
                this.m_sFieldVal = "";
                this.m_isInactive = false;
                this.m_isDefault = false;
                this.ComposeKey();
                initializeSuccessful = true;
            }
            finally
            {
                if (!initializeSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Free all unmanaged resources
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Calls the private parameterless Dispose, not this overload, so there is no
                    // recursion; the finally still releases the base even if it throws.
                    this.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: only the base class is asked to release its resources.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Free all unmanaged resources 
        /// </summary>
        private void Dispose()
        {
        }

        /// <summary>
        /// Establishes the members of the Option class
        /// </summary>
        public void Reset()
        {
            // Resetting the id also changes the composed key, so an option reset while inside a
            // list can no longer be found by its previous key.
            this.m_iOptionListId = 0;
            this.m_sDisplayVal = "";
            this.m_sFieldVal = "";
            this.m_sAlternateSortValue = "";
            this.m_isInactive = false;
            this.m_isDefault = false;
            // Recomputes the key from the cleared values, giving object name "M3Option_0" with an
            // empty value.
            this.ComposeKey();
        }

        /// <summary>
        /// Creates and returns a new instance of Option with a copy of all the members
        /// </summary>
        /// <returns>New instance of <see cref="Valraria.Data.Option">Option</see> with the members copied</returns>
        public Option Duplicate()
        {
            // Passes the existing object name so the copy gets exactly the same key, including one
            // not produced by ComposeKey.
            return new Option(this.m_iOptionListId, this.m_key.ObjectName, this.m_sDisplayVal, this.m_sFieldVal, this.m_sAlternateSortValue, this.m_isInactive, this.m_isDefault);
        }

        /// <summary>
        /// Generates the key
        /// </summary>
        internal void ComposeKey()
        {
            // Example: option list id 12 with field value "DE" gives object name "M3Option_12" and
            // value "DE".
            this.m_key.ObjectName = "M3Option_" + this.m_iOptionListId;
            this.m_key.Value = this.m_sFieldVal;
        }

        /// <summary>
        /// A text of the given resources without its accelerator marks ("&amp;Open" gives "Open");
        /// a name the resources lack gives an empty text.
        /// </summary>
        internal string getRidOfAccelerator(System.Resources.ResourceManager resources, string sName)
        {
            string sText = resources.GetString(sName) ?? "";
            return sText.Replace("&", "");
        }

        /// <summary>
        /// See <see cref="System.Collections.IComparer.Compare(Object,Object)" />
        /// </summary>
        internal static int Compare(Option x, Option y)
        {
            // Null sorts before any option, and two nulls are equal.
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    string sStrY;
                    // The alternate sort value is used only when both options have one; if either
                    // is null both fall back to their display values, so a list mixing null and
                    // non-null sort values is not ordered on a single criterion.
                    if (x.m_sAlternateSortValue != null && y.m_sAlternateSortValue != null)
                    {
                        sStrY = y.m_sAlternateSortValue;
                        // Invariant culture comparison, so the order does not depend on the
                        // current thread culture.
                        return Comparer.DefaultInvariant.Compare(x.m_sAlternateSortValue, sStrY);
                    }
                    else
                    {
                        sStrY = y.m_sDisplayVal;
                        // Ordinal comparison is case sensitive and culture independent, so "b"
                        // sorts after "Z".
                        return string.Compare(x.m_sDisplayVal, sStrY, StringComparison.Ordinal);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the key for the object
        /// </summary>
        /// <remarks>
        /// This function should never be called. It is required to satisfy the abstract base-class
        /// </remarks>
        /// <param name="sKey"></param>
        public override void ResetKey(string sKey)
        {
        }

        /// <summary>
        /// The option identifier of the option given by the Valraria data layer
        /// </summary>
        public int OptionListId
        {
            get
            {
                return this.m_iOptionListId;
            }
        }

        /// <summary>
        /// The option identifier of the option given by the Valraria data layer
        /// </summary>
        public int InternalOptionListId
        {
            get
            {
                return this.m_iOptionListId;
            }
        }

        /// <summary>
        /// The display value of the option
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return this.m_sDisplayVal;
            }
        }

        /// <summary>
        /// The field value of the option
        /// </summary>
        public string FieldValue
        {
            get
            {
                return this.m_sFieldVal;
            }
        }

        /// <summary>
        /// The sort order of the option
        /// </summary>
        public string AlternateSortValue
        {
            get
            {
                return this.m_sAlternateSortValue;
            }
            set
            {
                this.m_sAlternateSortValue = value;
            }
        }

        /// <summary>
        /// Specifies if the option has been marked as inactive in the option list (Inactive="true")
        /// </summary>
        public bool Inactive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_isInactive;
            }
        }

        /// <summary>
        /// Specifies if the option has been marked as the default in the option list (Default="true")
        /// </summary>
        public bool Default
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_isDefault;
            }
        }

        /// <summary>
        /// This property may be used to store any arbitrary, user specific data allong with the option.
        /// For Example: In OptionListViewer the corresponding RadioButton is saved as reference for an Option in Tag
        /// </summary>
        public object Tag
        {
            get
            {
                return this.m_Tag;
            }
            set
            {
                this.m_Tag = value;
            }
        }
    }
}
