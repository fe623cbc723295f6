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
            set { this["name"] = value; }
        }

        [ConfigurationProperty("path", IsRequired = true)]
        public string Path
        {
            get { return (string)this["path"]; }
            set { this["path"] = value; }
        }

        [ConfigurationProperty("class", IsRequired = true)]
        public string Class
        {
            get { return (string)this["class"]; }
            set { this["class"] = value; }
        }
    }
}
