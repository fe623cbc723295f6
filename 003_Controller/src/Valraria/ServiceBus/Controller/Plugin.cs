using Valraria.ServiceBus.Interface;
using System;
using System.IO;
using System.Reflection;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Class for loading the configured microservices for this service bus.
    /// </summary>
    public class Plugin
    {
        /// <summary>
        /// Static method to dynamically load a dynamic link library asssembly for a specified microservice and create an
        /// object of a specified class
        /// </summary>
        /// <param name="Path">The path of the assembly relative to the directory of this DLL</param>
        /// <param name="ClassName">The class name of the microservice</param>
        /// <returns></returns>
        public static IMicroservice LoadMicroservice(string Path, string ClassName)
        {
            string path = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            // Path is joined to the controller's own folder, so it does not depend on the working
            // directory of the process.
            Assembly a = Assembly.LoadFrom(System.IO.Path.Combine(path, Path));
            if (a == null)
            {
                throw new Exception("Unable to load assembly " + Path);
            }
            var filter = typeof(IMicroservice);
            foreach (Type t in a.GetExportedTypes())
            {
                // ClassName must be the full name, including the namespace. The type must be a
                // public class that implements IMicroservice, and the first match is used.
                if(t.FullName==ClassName && t.IsClass && filter.IsAssignableFrom(t))
                {
                    // The class needs a public parameterless constructor.
                    return (IMicroservice)Activator.CreateInstance(t);

                }
            }
            throw new Exception("Unable to load class " + ClassName + " from assembly " + Path);
        }
    }
}
