using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Class to assist with Windows Service <see href="https://stackoverflow.com/questions/14455669/creating-a-c-sharp-windows-service-installer-installutil">Installer</see>
    /// </summary>
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Utility method to get named context parameter set from command-line
        /// </summary>
        /// <param name="key">Name of parameter</param>
        /// <returns></returns>
        public string GetContextParameter(string key)
        {
            string sValue = "";
            try
            {
                // A parameter missing from the command line gives null here. ToString then throws,
                // and the catch turns that into an empty string.
                sValue = this.Context.Parameters[key].ToString();
            }
            catch
            {
                sValue = "";
            }
            return sValue;
        }

        /// <summary>
        /// Method that runs during installation - capture installation context that was passed from command line
        /// </summary>
        /// <param name="savedState"></param>
        protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);

            // Values come from installer command-line options such as /username= and /password=.
            string sUserName = GetContextParameter("username").Trim();
            string sPassword = GetContextParameter("password").Trim();

            // Both values must be non-empty after trimming. Otherwise the LocalSystem account set
            // in InitializeComponent stays in place.
            if(sUserName!="" && sPassword!="")
            {
                serviceProcessInstaller1.Account = ServiceAccount.User;
                serviceProcessInstaller1.Username = sUserName;
                serviceProcessInstaller1.Password = sPassword;
            }
        }
    }
}
