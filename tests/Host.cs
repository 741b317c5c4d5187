/*
 * Builds one ProcessProxyManager for the whole test run in a static constructor. The manager is
 * created on a background thread that then runs a WPF dispatcher loop. The constructor waits until
 * that thread has captured the manager and dispatcher. It then logs the lifecycle events and calls
 * AcquireServices, LoadConfiguration and Start in that order. Tests set parameters under "Local"
 * through Set, build raw structure bytes with Bytes, and wait for queued dispatcher work with
 * Flush. Parallel runs are turned off because every test shares these statics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    /// <summary>
    /// The one manager of the test process, created on its own dispatcher thread and driven as the host does.
    /// </summary>
    internal static class Host
    {
        public static readonly InMemoryParameterServer ParameterServer = new InMemoryParameterServer();
        public static readonly DataSourceManager DataSourceManager = new DataSourceManager();
        public static readonly ProcessedDataPublisher ProcessingManager = new ProcessedDataPublisher();
        public static readonly ServiceContainer Integrator = new ServiceContainer();
        public static readonly List<string> Log = new List<string>();
        public static ProcessProxyManager Manager;
        public static Dispatcher Dispatcher;

        static Host()
        {
            // One publisher is registered as both the sonar processing manager and the bottom
            // profile manager, so tests publish TvgData and BottomProfile data through
            // Host.ProcessingManager alike.
            Integrator.AddService(typeof(IParameterServerDN), ParameterServer);
            Integrator.AddService(typeof(IDataSourceManager), DataSourceManager);
            Integrator.AddService(typeof(ISonarProcessingMgr), ProcessingManager);
            Integrator.AddService(typeof(IBottomProfileManager), ProcessingManager);

            // The thread touches no static of this class: its initializer is still running.
            var integrator = Integrator;
            ProcessProxyManager manager = null;
            Dispatcher dispatcher = null;
            // The thread sets the event after both locals are assigned and before Dispatcher.Run
            // blocks, so they are filled in when WaitOne returns and they are copied into the
            // statics.
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                manager = new ProcessProxyManager(integrator);
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            });
            // A background thread does not keep the test process alive once the tests end, even
            // though its dispatcher loop never exits.
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            Manager = manager;
            Dispatcher = dispatcher;

            Manager.ServicesAcquired += (sender, e) => Log.Add("ServicesAcquired");
            Manager.ConfigurationLoaded += (sender, e) => Log.Add("ConfigurationLoaded");
            Manager.ProcessStarted += (sender, e) => Log.Add("ProcessStarted");
            Manager.ProcessStopped += (sender, e) => Log.Add("ProcessStopped");
            Manager.AcquireServices(Integrator);
            Manager.LoadConfiguration();
            Manager.Start();
        }

        public static void Set(string name, object value)
        {
            ParameterServer.SetValue("Local", name, value);
        }

        /// <summary>
        /// The bytes of a sequential structure, as the processing managers publish them.
        /// </summary>
        public static byte[] Bytes(object value)
        {
            var bytes = new byte[Marshal.SizeOf(value)];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            // The buffer is fresh, so nothing old has to be released before writing (fDeleteOld is
            // false). The pinned handle is freed right after the copy.
            Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            handle.Free();
            return bytes;
        }

        /// <summary>
        /// Runs what the manager queued on its dispatcher.
        /// </summary>
        public static void Flush()
        {
            var done = new ManualResetEvent(false);
            // The dispatcher runs items in priority order, and in queue order within a priority.
            // When this Background item sets the event, every item queued earlier at Background or
            // a higher priority has already run.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => done.Set()));
            done.WaitOne();
        }
    }
}
