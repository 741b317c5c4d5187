/*
 * Registers one skin manager with the integrator, the parameter server and the manager's service
 * locator. It then checks that the manager, the parameter-server helper and the locator each
 * return the expected instance.
 */
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.ViewManagement.ProcessProxy.Utils;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// The class is empty because the interface requires nothing to implement; only the
        /// instance's identity is compared.
        /// </summary>
        private class SkinManager : ISkinManager
        {
        }

        [Fact]
        public void ServicesComeFromTheIntegratorTheParameterServerAndTheLocator()
        {
            var skinManager = new SkinManager();
            Host.Integrator.AddService(typeof(ISkinManager), skinManager);
            Host.ParameterServer.AddService<ISkinManager>(skinManager);
            Host.ParameterServer.AddService<IDataSourceManager>(Host.DataSourceManager);
            var locator = Host.Manager.ServiceLocator;
            locator.Register<ISkinManager>(skinManager);

            Assert.Same(Host.ParameterServer, Host.Manager.ParameterServer);
            Assert.Same(Host.ProcessingManager, Host.Manager.BottomProfileManager);
            Assert.Same(skinManager, Host.Manager.SkinManager);
            Assert.Same(skinManager, WinsonHelper.GetService<ISkinManager>(Host.Manager.ParameterServer));
            Assert.Same(Host.DataSourceManager, WinsonHelper.GetService<IDataSourceManager>(Host.Manager.ParameterServer));
            Assert.Same(skinManager, locator.Resolve<ISkinManager>());
            // A type never registered with the locator resolves to null rather than throwing.
            Assert.Null(locator.Resolve<IOwnShip>());
        }
    }
}
