using System.ServiceModel;
using System.Xml;

namespace Valraria.SharedUtilities.Activation
{
    [ServiceContract(ConfigurationName = "Activation.IActivationService")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IActivationService
    {
        [OperationContract(Action = "http://tempuri.org/IActivationService/Activate", ReplyAction = "http://tempuri.org/IActivationService/ActivateResponse")]
        XmlElement Activate(XmlElement xml);
    }
}
