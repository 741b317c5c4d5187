/*
 * Builds a service container that holds an in-memory parameter server and a data source manager,
 * and hands it to the process proxy manager. Console handlers print each event the manager raises.
 * The manager is then driven through acquire, load, start, a mode change, stop and release, in
 * that order.
 */
using System;
using System.ComponentModel.Design;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;

namespace Lornevia.ViewManagement.ProcessProxy.Example
{
    /// <summary>
    /// Hosts the process proxy the way the viewer's component manager does and prints what it raises.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var parameterServer = new InMemoryParameterServer();
            var integrator = new ServiceContainer();
            // The server is registered under the IParameterServerDN type, so a lookup by that type
            // gets this same instance that Main later writes to and reads from.
            integrator.AddService(typeof(IParameterServerDN), parameterServer);
            integrator.AddService(typeof(IDataSourceManager), new DataSourceManager());

            var manager = new ProcessProxyManager(integrator);
            // Handlers are attached before AcquireServices so that events raised from the first
            // lifecycle call onward are printed.
            manager.ServicesAcquired += (sender, e) => Console.WriteLine("ServicesAcquired");
            manager.ConfigurationLoaded += (sender, e) => Console.WriteLine("ConfigurationLoaded");
            manager.ProcessStarted += (sender, e) => Console.WriteLine("ProcessStarted");
            manager.ProcessStopped += (sender, e) => Console.WriteLine("ProcessStopped");
            manager.OperationEvent += (sender, e) => Console.WriteLine("OperationEvent: " + e.OperationMode);

            manager.AcquireServices(integrator);
            manager.LoadConfiguration();
            manager.Start();
            parameterServer.SetValue("Local", "SystemManager/OperationMode", "Normal");
            Console.WriteLine("Normal mode: {0}, replay mode: {1}, inactive mode: {2}",
                manager.IsInNormalMode, manager.IsInReplayMode, manager.IsInInactiveMode);
            Console.WriteLine("MaximumSignalValue: " + parameterServer.GetValue("Local", "View Proxy Manager/MaximumSignalValue"));
            // Stop and ReleaseServices undo Start and AcquireServices in reverse order.
            manager.Stop();
            manager.ReleaseServices();
        }
    }
}
