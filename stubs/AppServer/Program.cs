// Stand-in for the application server that hosts the KNmComisWCF service: it is not the real
// server, only what lets KNmComisBD run. It serves until its process is ended.
using System;
using System.ServiceModel;
using System.Threading;
using KNmComisBD.ServiceReference;

namespace KNmComisBD.AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the service at baseAddress, endpoint KNmComisWCF, on the binding that
        /// ServiceWrapper uses. The tests host it in-process the same way.
        /// </summary>
        public static ServiceHost Abrir(string baseAddress)
        {
            ServiceHost host = new ServiceHost(typeof(KNmComisWCF), new Uri(baseAddress));
            host.AddServiceEndpoint(typeof(IKNmComisWCF), new NetTcpBinding(SecurityMode.None), "KNmComisWCF");
            host.Open();
            return host;
        }

        /// <summary>
        /// The default is the loopback address: Mono binds a localhost address on every interface.
        /// </summary>
        public static void Main(string[] args)
        {
            string baseAddress = args.Length > 0 ? args[0] : "net.tcp://127.0.0.1:8523/";
            Abrir(baseAddress);
            Console.WriteLine("AppServer escuchando en " + baseAddress + "KNmComisWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
