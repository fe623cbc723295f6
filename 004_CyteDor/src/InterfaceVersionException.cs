using System;
using CyteDor;

namespace CyteDor
{
    /// <summary>
    /// This exception is raised when EvnoViaWord Add-In detect General Deployment of
    /// ValrariaWord installation and notify the user to Update highter version.
    /// </summary>
    public class InterfaceVersionException : Exception
    {
        /// <summary>
        /// Empty when the parameterless constructor is used.
        /// </summary>
        public string URL_MSWord_Install = "";

        public InterfaceVersionException()
            : base()
        {
        }

        public InterfaceVersionException(string message, string urlMSWord)
            : base(message)
        {
            URL_MSWord_Install = urlMSWord;
        }

        public InterfaceVersionException(string message, Exception inner, string urlMSWord)
            : base(message, inner)
        {
            URL_MSWord_Install = urlMSWord;
        }
    }
}
