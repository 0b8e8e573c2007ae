using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel that WorkflowAppServer calls. valueA is the server as host:port
    /// and valueB the service's path on it; the contract needs a session, so the binding is
    /// NetTcpBinding without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
            // The factory lives as long as its channel: closing or aborting the channel releases it.
            ((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
        }
    }
}
