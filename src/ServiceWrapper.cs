using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel that WorkflowAppServer calls, at the service's path on the server
    /// given as host:port; the contract needs a session, so the binding is NetTcpBinding without
    /// security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string path)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + server + "/" + path);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
            // The factory lives as long as its channel: closing or aborting the channel releases it.
            ((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
        }
    }
}
