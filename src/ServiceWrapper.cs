using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server servidor (host name) on port
    /// puerto, at the endpoint named after the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String servidor, String puerto)
        {
            // Transport security is off: the session that the contract requires comes from TCP.
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name));
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
