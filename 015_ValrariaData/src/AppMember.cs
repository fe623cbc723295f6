using BridaTix;
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    /// <summary>
    /// The Valraria.AppMember class describes a member related to an appointment given by Appointment Calendar
    /// </summary>
    /// <remarks>
    /// This class is used in conjunction with the Valraria.MxAppointment object (and other related classes).
    /// It contains information about a member parsed from <see href="Valraria:AccessAppRelationships">Valraria:AccessAppRelationships</see>.
    /// </remarks>
    [Serializable]
    public class AppMember : MxAbObject
    {
        /// <summary>
        /// The contact or user Id
        /// </summary>
        public string Id;

        /// <summary>
        /// The members color
        /// </summary>
        public string ColorRef;

        /// <summary>
        /// The users legend (dropdown queue)
        /// </summary>
        public int LegendCheck;

        /// <summary>
        /// The Displayed name for the contact or user
        /// </summary>
        private string m_DisplayName;

        /// <summary>
        /// The Diplay name for the rsvp status
        /// </summary>
        private string m_DisplayRsvp;

        /// <summary>
        /// The email address of the contact or user
        /// </summary>
        private string m_EmailAddress;

        /// <summary>
        /// The Rsvp status value
        /// </summary>
        private int m_RsvpValue;

        public AppMember()
        {
        }

        /// <summary>
        /// A member for the user, resource or location whose key is given: the key's value is its Id.
        /// </summary>
        public AppMember(string sKey) : this(sKey, "")
        {
        }

        /// <summary>
        /// A member for the key given, shown with the name given.
        /// </summary>
        public AppMember(string sKey, string sDisplayName)
        {
            this.Reset();
            MxKey key = new MxKey(sKey);
            this.ComposeKey(key.ObjectName, key.Value);
            this.Id = key.Value;
            this.m_DisplayName = sDisplayName ?? "";
        }

        /// <summary>
        /// Free other resources
        /// </summary>
        private void Dispose()
        {
        }

        /// <summary>
        /// Resets the member
        /// </summary>
        public virtual void Reset()
        {
            // After Reset the display properties return empty strings; before any assignment their
            // getters would call ToString on null.
            this.m_DisplayName = "";
            this.m_DisplayRsvp = "";
            this.m_EmailAddress = "";
            // -1 is the value used for no RSVP status.
            this.m_RsvpValue = -1;
            this.ColorRef = "";
            this.Id = "";
        }

        public void ComposeKey(string sObjectName, string sId)
        {
            this.m_key.ObjectName = sObjectName;
            // The Id is upper-cased so keys compare equal regardless of the Id's case; a null sId
            // throws here.
            this.m_key.Value = sId.ToUpper();
        }

        /// <summary>
        /// Gets the displayname portion
        /// </summary>
        public string DisplayName
        {
            get
            {
                // ToString on a string returns the same instance, so this getter throws if the
                // name was never set.
                return this.m_DisplayName.ToString();
            }
        }

        /// <summary>
        /// Gets the displayrsvp portion
        /// </summary>
        /// <seealso cref="System.String">string</seealso>
        public string DisplayRsvp
        {
            get
            {
                return this.m_DisplayRsvp.ToString();
            }
        }

        /// <summary>
        /// Gets the email address portion
        /// </summary>
        public string EmailAddress
        {
            set
            {
                this.m_EmailAddress = value;
            }
            get
            {
                return this.m_EmailAddress.ToString();
            }
        }

        /// <summary>
        /// Gets the Rsvp Value portion
        /// </summary>
        public int ValueRsvp
        {
            get
            {
                return this.m_RsvpValue;
            }
        }

        /// <summary>
        /// Internal - Gets/Sets the DisplayName portion
        /// </summary>
        internal string InternalDisplayName
        {
            set
            {
                this.m_DisplayName = value;
            }
            get
            {
                return this.m_DisplayName.ToString();
            }
        }

        /// <summary>
        /// Internal - Gets/Sets the string of the DisplayRSVP portion
        /// </summary>
        internal string InternalDisplayRsvp
        {
            set
            {
                this.m_DisplayRsvp = value;
            }
            get
            {
                return this.m_DisplayRsvp.ToString();
            }
        }

        /// <summary>
        /// Internal - Gets the Rsvp Value portion
        /// </summary>
        internal int InternalValueRsvp
        {
            get
            {
                return this.m_RsvpValue;
            }
            set
            {
                this.m_RsvpValue = value;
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

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The parameterless Dispose releases the member's own state, and the finally
                // ensures the base is released even if that throws.
                try
                {
                    // Free any other state (managed objects).
                    this.Dispose();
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
