/*
 * Resolves platform services from an IServiceProvider. Most lookups return null when the provider
 * is null or the service lacks the requested interface; GetService<T> throws instead. The bottom
 * profile and sonar processing lookups can be overridden process-wide through
 * RemoteSonarProcessingMgr, which they return in place of the provider's service. The palette
 * manager is not requested directly but fetched by unit name from the global display control.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    using System;
    using Lornevia.CommonAndInterfaces.Interop.Parameter2;
    using CommonAndInterfaces.Interop.PaletteControl;
    using CommonAndInterfaces.Interop.ProcessingManagement;

    using Lornevia.CommonAndInterfaces.Interop.GlobalDisplay;
    using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;

    /// <summary>
    /// Obtains services from a service provider.
    /// </summary>
    public static class ServiceFactory
    {
        public static IParameterServerDN ParameterServer(IServiceProvider serviceProvider)
        {
            // A null provider yields null instead of throwing, and the as cast yields null when
            // the service is missing or of another type.
            if(null == serviceProvider)
            {
                return null;
            }

            return serviceProvider.GetService(typeof(IParameterServerDN)) as IParameterServerDN;
        }

        /// <summary>
        /// Return the bottom profile manager.
        /// </summary>
        public static IProcessedDataPublisher BottomProfileManager(IServiceProvider serviceProvider)
        {
            // The override is checked before the provider, so it is returned even when the
            // provider is null.
            if (RemoteSonarProcessingMgr != null)
            {
                return RemoteSonarProcessingMgr;
            }
            if(null == serviceProvider)
            {
                return null;
            }

            // Asks for IBottomProfileManager but returns it as IProcessedDataPublisher, so a
            // service that does not implement that interface gives null.
            return serviceProvider.GetService(typeof(IBottomProfileManager)) as IProcessedDataPublisher;
        }

        /// <summary>
        /// Static, so one value is shared by every caller in the process; when it is non-null it
        /// replaces the provider lookups in BottomProfileManager and SonarProcessingManager.
        /// </summary>
        internal static IProcessedDataPublisher RemoteSonarProcessingMgr { get; set; }

        /// <summary>
        /// Has no null checks: a null provider throws NullReferenceException, a service of another
        /// type throws InvalidCastException, and a missing service gives null for reference types
        /// but throws for value types.
        /// </summary>
        public static T GetService<T>(IServiceProvider serviceProvider)
        {
            return (T)serviceProvider.GetService(typeof (T));
        }

        public static IProcessedDataPublisher SonarProcessingManager(IServiceProvider serviceProvider)
        {
            // Unlike BottomProfileManager, this checks the provider first, so a null provider
            // gives null even when the override is set.
            if (null == serviceProvider)
            {
                return null;
            }
            if (RemoteSonarProcessingMgr != null)
            {
                return RemoteSonarProcessingMgr;
            }

            return serviceProvider.GetService(typeof(ISonarProcessingMgr)) as IProcessedDataPublisher;
        }

        /// <summary>
        /// Return the data source manager.
        /// </summary>
        public static IDataSourceManager DataSourceManager(IServiceProvider serviceProvider)
        {
            if (null == serviceProvider)
            {
                return null;
            }

            return serviceProvider.GetService(typeof(IDataSourceManager)) as IDataSourceManager;
        }


        /// <summary>
        /// Return the skin manager.
        /// </summary>
        public static ISkinManager SkinManager(IServiceProvider serviceProvider)
        {
            if (null == serviceProvider)
            {
                return null;
            }

            return serviceProvider.GetService(typeof(ISkinManager)) as ISkinManager;
        }

        /// <summary>
        /// Return palette manager.
        /// </summary>
        public static IPaletteManager PaletteManager(IServiceProvider serviceProvider)
        {
            IPaletteManager paletteManager = null;

            if (null != serviceProvider)
            {
                var globalDisplayCtrl = serviceProvider.GetService(typeof(IGlobalDisplayCtrl)) as IGlobalDisplayCtrl;
                if (null != globalDisplayCtrl)
                {
                    object obj = null;
                    // GetUnitPtr fills obj by reference with the unit named "Palette"; a result
                    // that is not an IPaletteManager leaves paletteManager null.
                    globalDisplayCtrl.GetUnitPtr("Palette", ref obj);
                    paletteManager = obj as IPaletteManager;
                }
            }

            return paletteManager;
        }
    }
}
