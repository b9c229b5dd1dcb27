using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to a service of the application server. valueA is the server's
    /// base address (for example net.tcp://127.0.0.1:8523/) and valueB the service's name
    /// (KNmComisWCF); the endpoint is the two joined. NetTcpBinding carries the session that the
    /// contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress(valueA + valueB));
            Channel = (T)new CanalSesion(factory).GetTransparentProxy();
        }

        /// <summary>
        /// Mono's net.tcp channel connects as soon as it is created, throws SocketException when no
        /// server listens, and reports a session that the server closed as an immediate
        /// TimeoutException and then IOException, without faulting. WCF on .NET opens on the first
        /// call, raises CommunicationException for all of these and faults the channel, which is
        /// what KNmComis handles. This proxy gives the channel that behaviour.
        /// </summary>
        private class CanalSesion : RealProxy, IRemotingTypeInfo
        {
            private readonly ChannelFactory<T> g_factory;
            private T g_canal;
            private bool g_fallado;

            public CanalSesion(ChannelFactory<T> factory) : base(typeof(T))
            {
                g_factory = factory;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsAssignableFrom(typeof(T)) || fromType.IsAssignableFrom(typeof(IClientChannel));
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage llamada = (IMethodCallMessage)msg;
                object[] args = llamada.Args;
                DateTime inicio = DateTime.Now;
                try
                {
                    object ret = null;
                    if (llamada.MethodName == "get_State")
                        ret = g_fallado ? CommunicationState.Faulted : g_canal == null ? CommunicationState.Created : ((IClientChannel)g_canal).State;
                    else if (llamada.MethodName == "Abort")
                    {
                        if (g_canal != null)
                            ((IClientChannel)g_canal).Abort();
                    }
                    else if (g_fallado)
                        throw new CommunicationObjectFaultedException("El canal de comunicación está en estado Faulted");
                    else
                    {
                        if (g_canal == null)
                            g_canal = g_factory.CreateChannel();
                        ret = llamada.MethodBase.Invoke(g_canal, args);
                    }
                    return new ReturnMessage(ret, args, args.Length, llamada.LogicalCallContext, llamada);
                }
                catch (Exception ex)
                {
                    Exception error = ex is TargetInvocationException ? ex.InnerException : ex;
                    if (error is IOException || error is SocketException
                        || (error is TimeoutException && DateTime.Now - inicio < g_factory.Endpoint.Binding.SendTimeout))
                    {
                        g_fallado = true;
                        error = new CommunicationException(error.Message, error);
                    }
                    return new ReturnMessage(error, llamada);
                }
            }
        }
    }
}
