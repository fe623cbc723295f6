/*
 * Base exception whose message is read from the ResourceStringsDP resources by a key that
 * subclasses set before calling Init; ToString appends the caller's detail text.
 */
using System;
using System.Resources;

namespace Valraria.Data
{
    [Serializable]
    public class MxException : ApplicationException, IDisposable
    {
        public string ErrorMessage
        {
            get
            {
                return this.message;
            }
        }

        public string ErrorDetail
        {
            get
            {
                return this.detail;
            }
        }

        public override string Message
        {
            get
            {
                if (string.IsNullOrEmpty(this.message))
                {
                    return base.Message;
                }
                return this.message;
            }
        }

        /// <summary>
        /// Resources are looked up in the assembly of the runtime type, so a subclass from another
        /// assembly needs its own ResourceStringsDP; a key missing there yields null, and Message
        /// then falls back to the base text.
        /// </summary>
        protected void Init(string sDetail)
        {
            if ((this.key == null) || (this.key.Length == 0))
            {
                this.key = "MxException";
            }
            this.detail = sDetail;
            ResourceManager resourceManager = new ResourceManager("Valraria.Data.ResourceStringsDP", base.GetType().Assembly);
            this.message = resourceManager.GetString(this.key);
            LogItemEventArgs logItemEventArgs = new LogItemEventArgs
            {
                Type =  LogItemType.Error,
                Message = ToString()
            };
        }

        public MxException(string sDetail)
        {
            this.Init(sDetail);
        }

        /// <summary>
        /// Skips Init, so key, message and detail stay null and Message returns the base class
        /// text.
        /// </summary>
        public MxException()
        {
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.detail))
                return this.message;
            // Example: message "Read failed" and detail "row 7" give "Read failed\r\nrow 7\r\n".
            return this.message + "\r\n" + this.detail + "\r\n";
        }

        private void CheckStrings()
        {
        }

        protected string message;
        protected string key;
        protected string detail;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.CheckStrings();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
