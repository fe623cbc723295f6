using System.Configuration;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Application Configuration section for microservices to run
    /// </summary>
    public class MicroservicesSection : ConfigurationSection
    {
        /// <summary>
        /// Property to get at the element specifying a collection of microservice components
        /// </summary>
        [ConfigurationProperty("services")]
        public MicroserviceCollection Services
        {
            get
            {
                // If the services element is left out, this gives an empty collection, so no
                // microservices are loaded.
                return (MicroserviceCollection)this["services"];
            }
        }
    }

    /// <summary>
    /// Configuration collection of microservice configurations.
    /// </summary>
    [ConfigurationCollection(typeof(MicroserviceElement))]
    public class MicroserviceCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Indexer to get at element by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new MicroserviceElement this[int index]
        {
            get
            {
                return (MicroserviceElement)base.BaseGet(index);
            }
            set
            {
                // The old element is removed before the new one is inserted at the same index, so
                // the count stays the same when an element is replaced.
                if (base.BaseGet(index) != null)
                {
                    base.BaseRemoveAt(index);
                }
                base.BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Call the create method for one of our custom elements
        /// </summary>
        /// <returns></returns>
        protected override System.Configuration.ConfigurationElement CreateNewElement()
        {
            return new MicroserviceElement();
        }

        /// <summary>
        /// Method to return the key of an element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Name is the key of the collection, so every configured microservice needs its own
            // name.
            return ((MicroserviceElement)element).Name;
        }
    }
}
