// Stand-in for the sonar's parameter server (Lornevia.CommonAndInterfaces.Interop.Parameter2):
// an in-memory store of one value per application and parameter name, which notifies the proxies
// subscribed to a parameter of every write, and serves services by interface GUID.
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.CommonAndInterfaces.Interop.Parameter2
{
    /// <summary>
    /// The parameter server.
    /// </summary>
    public interface IParameterServerDN
    {
        /// <summary>
        /// Gets the current value of a parameter, or null when it has none.
        /// </summary>
        object GetValue(string application, string name);

        /// <summary>
        /// Writes a value and notifies the subscribed proxies.
        /// </summary>
        void SetValue(string application, string name, object value, ParameterProxy.ChangeType changeType);

        void Advise(string application, string name, ParameterProxy proxy);
        void Unadvise(string application, string name, ParameterProxy proxy);
    }

    /// <summary>
    /// In-memory parameter server; application names compare ignoring case.
    /// </summary>
    public class InMemoryParameterServer : IParameterServerDN, IObjectServiceProvider
    {
        #region Private members

        private readonly object _lock = new object();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<string, List<ParameterProxy>> _proxies = new Dictionary<string, List<ParameterProxy>>();
        private readonly Dictionary<Guid, object> _services = new Dictionary<Guid, object>();

        #endregion

        #region IParameterServerDN Members

        public object GetValue(string application, string name)
        {
            object value;
            lock (_lock)
            {
                _values.TryGetValue(Key(application, name), out value);
            }
            return value;
        }

        /// <summary>
        /// Writes a value as an update.
        /// </summary>
        public void SetValue(string application, string name, object value)
        {
            SetValue(application, name, value, ParameterProxy.ChangeType.Update);
        }

        public void SetValue(string application, string name, object value, ParameterProxy.ChangeType changeType)
        {
            ParameterProxy[] proxies;
            lock (_lock)
            {
                var key = Key(application, name);
                _values[key] = value;
                List<ParameterProxy> list;
                proxies = _proxies.TryGetValue(key, out list) ? list.ToArray() : new ParameterProxy[0];
            }
            foreach (var proxy in proxies)
            {
                proxy.Notify(value, changeType);
            }
        }

        public void Advise(string application, string name, ParameterProxy proxy)
        {
            lock (_lock)
            {
                var key = Key(application, name);
                List<ParameterProxy> list;
                if (!_proxies.TryGetValue(key, out list))
                {
                    _proxies[key] = list = new List<ParameterProxy>();
                }
                list.Add(proxy);
            }
        }

        public void Unadvise(string application, string name, ParameterProxy proxy)
        {
            lock (_lock)
            {
                List<ParameterProxy> list;
                if (_proxies.TryGetValue(Key(application, name), out list))
                {
                    list.Remove(proxy);
                }
            }
        }

        #endregion

        #region IObjectServiceProvider Members

        /// <summary>
        /// Serves <paramref name="service"/> under the GUID of <typeparamref name="T"/>.
        /// </summary>
        public void AddService<T>(T service)
        {
            _services[typeof(T).GUID] = service;
        }

        public void QueryService(ref Guid serviceGuid, out object service)
        {
            _services.TryGetValue(serviceGuid, out service);
        }

        #endregion

        private static string Key(string application, string name)
        {
            return application.ToLowerInvariant() + "|" + name;
        }
    }
}
