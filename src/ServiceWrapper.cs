using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server at net.tcp://{serverAddress}/{serviceName},
    /// where serverAddress is the server's host:port. The contract requires a session, which
    /// NetTcpBinding gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string serverAddress, string serviceName)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
