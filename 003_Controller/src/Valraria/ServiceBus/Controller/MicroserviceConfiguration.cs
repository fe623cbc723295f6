using System.Configuration;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Class to call configuration methods - get list of all microservices configured for this service controller.
    /// </summary>
    public class MicroserviceConfiguration
    {
        /// <summary>
        /// Configuration reference
        /// </summary>
        public static MicroservicesSection _Config = ConfigurationManager.GetSection("Microservices") as MicroservicesSection;

        /// <summary>
        /// Static method to return a collection of all microservices configured to be loaded for this service bus.
        /// The configuration data is stored in the app.config file.
        /// </summary>
        /// <returns></returns>
        public static MicroserviceCollection GetServices()
        {
            // _Config is read once, when the class is first used. If the Microservices section is
            // missing or is not a MicroservicesSection, it is null and this line throws
            // NullReferenceException.
            return _Config.Services;
        }
    }
}
