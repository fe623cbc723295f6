/*
 * Six exception types that differ only in the resource key they store before calling
 * MxException.Init; each has one constructor without detail and one with a detail string. If Init
 * throws, the instance is disposed in a finally block before the exception leaves the constructor.
 */
using System;

namespace Valraria.Data
{
    /// <summary>
    /// Its text comes from the MaAccessReadException resource entry.
    /// </summary>
    [Serializable]
    public class MxMaAccessReadException : MxException
    {
        public MxMaAccessReadException()
        {
            bool flag = false;
            try
            {
                // Must be set before Init: Init replaces an empty key with "MxException" and loads
                // the message by key, so reversing the order would load the generic text.
                this.key = "MaAccessReadException";
                // Empty detail makes ToString return the resource message alone, without the
                // trailing line breaks.
                base.Init("");
                flag = true;
            }
            finally
            {
                // flag is true only once Init has returned; if it threw, Dispose(true) runs and
                // the exception still propagates to the caller.
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// sDetail is kept as ErrorDetail and appended to ToString after the resource message.
        /// </summary>
        public MxMaAccessReadException(string sDetail)
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessReadException";
                base.Init(sDetail);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as the read exception, under the MaAccessInsertException key.
    /// </summary>
    [Serializable]
    public class MxMaAccessInsertException : MxException
    {

        public MxMaAccessInsertException()
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessInsertException";
                base.Init("");
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public MxMaAccessInsertException(string sDetail)
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessInsertException";
                base.Init(sDetail);
                flag = true;
            }
            finally
            {
                // Dispose(true) reaches the virtual Dispose of MxException, so an override in a
                // subclass would run here too.
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, under the MaAccessUpdateException key.
    /// </summary>
    [Serializable]
    public class MxMaAccessUpdateException : MxException
    {
        public MxMaAccessUpdateException()
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessUpdateException";
                base.Init("");
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public MxMaAccessUpdateException(string sDetail)
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessUpdateException";
                base.Init(sDetail);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }


    /// <summary>
    /// Same pattern, under the MaAccessDeleteException key.
    /// </summary>
    [Serializable]
    public class MxMaAccessDeleteException : MxException
    {
        public MxMaAccessDeleteException()
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessDeleteException";
                base.Init("");
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public MxMaAccessDeleteException(string sDetail)
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessDeleteException";
                // A null sDetail is treated like an empty one by ToString, which tests it with
                // IsNullOrEmpty.
                base.Init(sDetail);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, under the MaAccessComException key.
    /// </summary>
    [Serializable]
    public class MxMaAccessComException : MxException
    {
        public MxMaAccessComException()
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessComException";
                base.Init("");
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public MxMaAccessComException(string sDetail)
        {
            bool flag = false;
            try
            {
                this.key = "MaAccessComException";
                base.Init(sDetail);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, but its key, DupKeyInsertException, has no MaAccess prefix; the resource entry
    /// must use that exact name or Message falls back to the base text.
    /// </summary>
    [Serializable]
    public class MxDupKeyInsertException : MxException
    {
        public MxDupKeyInsertException()
        {
            bool flag = false;
            try
            {
                this.key = "DupKeyInsertException";
                base.Init("");
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public MxDupKeyInsertException(string sDetail)
        {
            bool flag = false;
            try
            {
                // Set before Init for the same reason as in the MaAccess types above.
                this.key = "DupKeyInsertException";
                base.Init(sDetail);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }
}
