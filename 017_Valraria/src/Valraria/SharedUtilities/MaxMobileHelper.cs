/*
 * Passes MaxMobile wireless deployment requests on. Each method builds a new
 * MaxMobileWirelessDeployment from the url, login string and host, so nothing is kept between
 * calls, and then hands it the target user and template folder.
 */
using System;
using System.Runtime.InteropServices;

namespace Valraria.SharedUtilities
{
    /// <summary>
    /// Entry class of the MaxMobile wireless deployment (IMaxMobileHelper): each call hands on to a
    /// MaxMobileWirelessDeployment for the caller's login.
    /// </summary>
    public class MaxMobileHelper : IMaxMobileHelper
    {
        public void InitiateWirelessDeployment(string targetUserId, string url, string deployTemplateFileFolder,
            string loginString, BridaTix.IMaHost maHost)
        {
            new MaxMobileWirelessDeployment(url, loginString, maHost).Deploy(targetUserId, deployTemplateFileFolder);
        }

        public void InitiateWirelessDeploymentEx(string targetUserId, string url, string deployTemplateFileFolder,
            string loginString, BridaTix.IMaHost maHost, string worspaceName, string pwd)
        {
            // Differs from the call above only in passing the workspace name and password to the
            // deployment's constructor.
            new MaxMobileWirelessDeployment(url, loginString, maHost, worspaceName, pwd).Deploy(targetUserId, deployTemplateFileFolder);
        }

        public string CreateDeploymentMessageBody(string targetUserId, string url, string deployTemplateFileFolder,
            string loginString, BridaTix.IMaHost maHost, string worspaceName, string pwd)
        {
            // Builds the deployment the same way as the Ex form, but returns the message body it
            // creates instead of calling Deploy.
            return new MaxMobileWirelessDeployment(url, loginString, maHost, worspaceName, pwd)
                .CreateDeploymentMessageBody(targetUserId, deployTemplateFileFolder);
        }
    }
}
