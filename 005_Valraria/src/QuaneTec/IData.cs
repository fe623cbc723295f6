using System;
using System.CodeDom.Compiler;
using System.IO;
using System.ServiceModel;

namespace QuaneTec
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "IData")]
    public interface IData
    {
        [OperationContractAttribute(Action = "http://tempuri.org/IData/Authenticate", ReplyAction = "http://tempuri.org/IData/AuthenticateResponse")]
        Stream Authenticate(Stream request);

        [OperationContractAttribute(Action = "http://tempuri.org/IData/TokenValid", ReplyAction = "http://tempuri.org/IData/TokenValidResponse")]
        Stream TokenValid(Stream request);
    }
}
