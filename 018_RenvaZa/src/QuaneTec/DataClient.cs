using System.ServiceModel;
using System.CodeDom.Compiler;
using System.IO;
using System.ServiceModel.Channels;

namespace QuaneTec
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class DataClient : System.ServiceModel.ClientBase<QuaneTec.IData>, QuaneTec.IData {
    
    public DataClient() {
    }
    
    public DataClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public DataClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public DataClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public DataClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public System.IO.Stream Authenticate(System.IO.Stream request) {
        return base.Channel.Authenticate(request);
    }
    
    public System.IO.Stream TokenValid(System.IO.Stream request) {
        return base.Channel.TokenValid(request);
    }
}
}
