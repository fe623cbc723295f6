using System.Configuration;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Configuration element of one microservice: its name, the path of its assembly relative to the controller's
    /// folder, and the full name of its class.
    /// </summary>
    public class MicroserviceElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [ConfigurationProperty("path", IsRequired = true)]
        public string Path
        {
            get { return (string)this["path"]; }
        }

        [ConfigurationProperty("class", IsRequired = true)]
        public string Class
        {
            get { return (string)this["class"]; }
        }
    }
}
