// Stand-in for the Kactus application server: hosts AppService, the stand-in's
// IAppServiceContract, at the base address of its first argument.
using System;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmAusenBD.ServiceReference;

namespace KNmAusenWCF
{
    public static class Program
    {
        public static ServiceHost Iniciar(string baseAddress)
        {
            ServiceHost host = new ServiceHost(typeof(AppService), new Uri(baseAddress));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IAppServiceContract), new NetTcpBinding(SecurityMode.None), "KNmAusenWCF").Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string baseAddress = args.Length > 0 ? args[0] : "net.tcp://localhost:8090";
            Iniciar(baseAddress);
            Console.WriteLine("KNmAusenWCF escuchando en " + baseAddress + "/KNmAusenWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
