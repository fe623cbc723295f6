/*
 * Exposes one bit of an integer word held in a shared MxBitMaster object as a boolean field. Value
 * reads the bit selected by m_iMask, and when m_bNegativeFlag is set it inverts that bit, so a
 * clear bit reads as true. Both setters pass the wanted bit state to ApplyFlag and write the
 * returned word back to master.m_iValue. The public setter calls checkModifiable() first, and
 * ValueNoCheck does not. The word lives in the master, so any other object holding the same master
 * sees the change.
 */
using System;
using System.Globalization;

namespace Valraria.Data
{
    [Serializable]
    public class MxBoolean : MxField
    {
        /// <summary>
        /// pMaster is taken by ref, but only the reference is stored, and the word itself stays in
        /// the master object.
        /// </summary>
        public MxBoolean(string FieldName, string ResourceId, ref MxBitMaster pMaster, int Mask, bool NegativeFlag, bool Modifiable)
        {
            try
            {
                m_sFieldName = FieldName;
                m_sFieldLabel = "";
                m_bModifiable = Modifiable;
                m_bOptionListExclusive = false;
                m_iOptionListId = 0;
                m_iOptionListVariable = 0;
                m_sResourceId = ResourceId;
                master = pMaster;
                m_iMask = Mask;
                m_bNegativeFlag = NegativeFlag;
            }
            catch
            {
                // If setup fails, the base is disposed before the exception is rethrown.
                base.Dispose(true);
                throw;
            }

            return;
        }

        /// <summary>
        /// Returns flags with the mask bits brought to the state that set asks for, and changes
        /// them only when they differ. Example: flags 5 (binary 101), mask 4, set false: the bit is
        /// on, so 5 ^ 4 gives 1. With set true the word stays 5.
        /// </summary>
        private int ApplyFlag(int flags, int mask, bool set)
        {
            // A negative word is not edited bit by bit. It is replaced by mask or 0, which clears
            // all other bits. For example, flags -1, mask 4, set true gives 4.
            if (flags < 0)
            {
                return set ? mask : 0;
            }

            int result = flags;
            if (0 == (flags & mask))
            {
                if (set)
                {
                    result = flags ^ mask;
                }
            }
            else
            {
                if (!set)
                {
                    result = flags ^ mask;
                }
            }

            return result;
        }
        /// <summary>
        /// Shared holder of the word whose bits this field reads and writes.
        /// </summary>
        internal MxBitMaster master;
        internal int m_iMask;
        internal bool m_bNegativeFlag;
        /// <summary>
        /// Writes the bit without the call to checkModifiable() that the public setter makes first.
        /// </summary>
        internal bool ValueNoCheck
        {
            set
            {
                if (m_bNegativeFlag)
                {
                    // With a negative flag the bit stores the inverse, so writing true clears it.
                    master.m_iValue = ApplyFlag(master.m_iValue, m_iMask, !value);
                    return;
                }

                master.m_iValue = ApplyFlag(master.m_iValue, m_iMask, value);
            }
        }

        private void ReleaseResources()
        {
            return;
        }

        public override string ToString()
        {
            bool bValue;
            if (m_bNegativeFlag)
            {
                // With a negative flag the field reads true when the masked bits are all zero.
                bValue = 0 == (master.m_iValue & m_iMask);
            }
            else
            {
                bValue = 0 != (master.m_iValue & m_iMask);
            }

            // Convert.ToString(bool) gives "True" or "False".
            return Convert.ToString(bValue);
        }

        /// <summary>
        /// The culture and prefix are ignored, so this returns the same text as ToString.
        /// </summary>
        public override string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix)
        {
            return ToString();
        }

        public override string ToFriendlyString()
        {
            return ToFriendlyString(new CultureInfo("en-US", false));
        }

        public bool Value
        {
            get
            {
                if (!m_bNegativeFlag)
                {
                    return 0 != (master.m_iValue & m_iMask);
                }

                return 0 == (master.m_iValue & m_iMask);
            }
            set
            {
                // If checkModifiable() throws, the shared word is left unchanged.
                checkModifiable();
                if (m_bNegativeFlag)
                {
                    master.m_iValue = ApplyFlag(master.m_iValue, m_iMask, !value);
                    return;
                }

                master.m_iValue = ApplyFlag(master.m_iValue, m_iMask, value);
            }
        }

        public override bool IsNull
        {
            get
            {
                return false;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block makes base.Dispose(true) run even if ReleaseResources
                    // throws.
                    ReleaseResources();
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
