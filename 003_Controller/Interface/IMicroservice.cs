using System;
using System.Collections.Generic;

namespace Valraria.ServiceBus.Interface
{
    /// <summary>
    /// A plug-in of the service bus: the controller loads it from its configuration, asks for the messages it
    /// subscribes to, initialises it with itself, hands it the messages and stops it.
    /// </summary>
    public interface IMicroservice
    {
        List<string> GetMessageFilter();
        void Init(IServiceBusController controller);
        void Event(IMessage E);
        void Stop();
    }

    /// <summary>
    /// The service bus controller, as seen by a plug-in: it routes a published message to its subscribers.
    /// </summary>
    public interface IServiceBusController
    {
        void Event(IMessage E);
    }

    /// <summary>
    /// A message that the plug-ins publish to each other through the controller.
    /// </summary>
    public interface IMessage
    {
        string Message { get; set; }
        string API_token { get; set; }
        string API_URL { get; set; }
        string API_basicAuthenticationPassword { get; set; }
        string UserId { get; set; }
        string DBID { get; set; }
        ILogging Logging { get; set; }
        Dictionary<String, Object> ExtendedProperties { get; set; }
    }

    /// <summary>
    /// Logging levels, lowest first (1 to 5).
    /// </summary>
    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5
    }

    /// <summary>
    /// The logger that a message carries from plug-in to plug-in.
    /// </summary>
    public interface ILogging
    {
        LogLevel Verbosity { get; set; }
        void Debug(String message, String XMLText = null, String Request = null);
        void Info(String message, String XMLText = null, String Request = null);
        void Warn(String message, String XMLText = null, String Request = null);
        void Error(String message, String XMLText = null, String Request = null);
        void Fatal(String message, String XMLText = null, String Request = null);
    }
}
