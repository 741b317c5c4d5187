// Stand-in for the sonar's parameter provider library (Lornevia.CommonAndInterfaces.Utility.Parameter.Provider):
// the base of the components that the viewer's component manager hosts, and the parameters they publish.
using System;
using System.Collections;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.Provider
{
    /// <summary>
    /// A parameter that a component provides, with its default value.
    /// </summary>
    public class DoubleParameter
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public double DefaultValue { get; private set; }

        public DoubleParameter Initialize(string name, string description, double defaultValue)
        {
            Name = name;
            Description = description;
            DefaultValue = defaultValue;
            return this;
        }
    }

    /// <summary>
    /// A component driven by the host: acquire services, load configuration, start, stop, release services.
    /// Its parameters are published on the local application as "&lt;ComponentName&gt;/&lt;name&gt;".
    /// </summary>
    public abstract class ParameterProviderComponent
    {
        private const string LocalApplication = "Local";

        public string ComponentName { get; protected set; }
        public string ComponentDescription { get; protected set; }
        public IServiceProvider Integrator { get; protected set; }

        #region Host calls

        public bool AcquireServices(IServiceProvider integrator)
        {
            Integrator = integrator;
            return OnAcquireServices();
        }

        public bool LoadConfiguration()
        {
            return OnLoadConfiguration();
        }

        public bool Start()
        {
            return OnStart();
        }

        public bool Stop()
        {
            return OnStop();
        }

        public bool ReleaseServices()
        {
            return OnReleaseServices();
        }

        #endregion

        #region Overridables

        protected virtual bool OnAcquireServices()
        {
            return true;
        }

        protected virtual bool OnLoadConfiguration()
        {
            return true;
        }

        protected virtual bool OnStart()
        {
            return true;
        }

        protected virtual bool OnStop()
        {
            return true;
        }

        protected virtual bool OnReleaseServices()
        {
            return true;
        }

        protected abstract IEnumerable GetChildren();

        #endregion

        /// <summary>
        /// Publishes a provided parameter's default on the parameter server, when the component has one.
        /// </summary>
        protected void Add(DoubleParameter parameter)
        {
            var server = Integrator == null ? null : Integrator.GetService(typeof(IParameterServerDN)) as IParameterServerDN;
            if (server != null)
            {
                server.SetValue(LocalApplication, ComponentName + "/" + parameter.Name, parameter.DefaultValue, ParameterProxy.ChangeType.DefaultValueChanged);
            }
        }
    }
}
