namespace Valraria.SharedUtilities.Activation
{
    using System.Xml;

    
    /// <summary>
    /// Client for the activation web service.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivationServiceClient : System.ServiceModel.ClientBase<IActivationService>, IActivationService
    {
        
        public ActivationServiceClient()
        {
        }
        
        public ActivationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public ActivationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public ActivationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public ActivationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public System.Xml.XmlElement Activate(System.Xml.XmlElement xml)
        {
            return base.Channel.Activate(xml);
        }

    }
}
