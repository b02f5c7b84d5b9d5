using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;

using Nordeno.PluginSystem.Agent.Contracts;

namespace Nordeno.PluginSystem.Agent
{
    ///-------------------------------------------------------------------------------------------
    /// <summary>
    /// This class contains logic to configure both the client-side and server-side configuration
    /// for the service and plugin communication.
    /// </summary>
    ///-------------------------------------------------------------------------------------------

    public static class ServiceConfiguration
    {
        #region Public Methods

        public static NetNamedPipeBinding CreateBinding ()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding ();

            binding.MaxBufferSize = 1048576;
            binding.MaxReceivedMessageSize = 1048576L;
            binding.ReaderQuotas.MaxStringContentLength = 1048576;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.SendTimeout = TimeSpan.MaxValue;
            binding.Security.Mode = NetNamedPipeSecurityMode.None;

            return binding;
        }

        public static EndpointAddress CreateEndpointAddress (int sessionId)
        {
            string uri = string.Format (CultureInfo.InvariantCulture, "net.pipe://localhost/Nordeno/PluginSystemAgent{0}", sessionId);

            return new EndpointAddress (uri);
        }

        public static ServiceEndpoint CreateEndpoint (int sessionId)
        {
            var endPointAddress = CreateEndpointAddress (sessionId);
            var binding = CreateBinding ();
            var contract = ContractDescription.GetContract (typeof (IService));

            return new ServiceEndpoint (contract, binding, endPointAddress);
        }
        #endregion
    }
}
