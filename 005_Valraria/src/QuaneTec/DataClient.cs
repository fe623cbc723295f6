namespace QuaneTec
{
    using System.CodeDom.Compiler;
    using System.IO;
    using System.ServiceModel;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DataClient : ClientBase<IData>, IData
    {
        public DataClient()
        {
        }

        public DataClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public DataClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public DataClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public DataClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }


        public Stream Authenticate(Stream request)
        {
            return base.Channel.Authenticate(request);
        }

        public Stream TokenValid(Stream request)
        {
            return base.Channel.TokenValid(request);
        }
    }
}
