// Stand-in for the sonar's parameter user library (Lornevia.CommonAndInterfaces.Utility.Parameter.User):
// proxies that read, write and follow one parameter on the parameter server, and sets of them.
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    #region Interfaces

    public interface IParameterProxy
    {
        event EventHandler<ParameterProxy.ValueChangeEventArgs> ValueChangeEvent;
        ParameterProxy Initialize(string name);
        void AcceptChanges();
        bool IsValid();
    }

    public interface IIntParameterProxy : IParameterProxy
    {
        int GetValue();
        void SetValue(int value);
    }

    public interface IDoubleParameterProxy : IParameterProxy
    {
        double GetValue();
        void SetValue(double value);
    }

    public interface IBoolParameterProxy : IParameterProxy
    {
        bool GetValue();
        void SetValue(bool value);
    }

    public interface IStringParameterProxy : IParameterProxy
    {
        string GetValue();
        void SetValue(string value);
    }

    public interface IParameterProxySet
    {
        void Add(ParameterProxy proxy);
        void Subscribe(string application);
        void Unsubscribe();
        bool IsValid();
        void PollValues(string application);
    }

    #endregion

    /// <summary>
    /// Follows one parameter of one application on the parameter server.
    /// </summary>
    public class ParameterProxy : IParameterProxy
    {
        #region Nested types

        public enum ChangeType
        {
            Update,
            DefaultValueChanged,
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public object parameterValue;
            public ChangeType changeType;

            public ValueChangeEventArgs(object value, ChangeType type)
            {
                parameterValue = value;
                changeType = type;
            }
        }

        #endregion

        #region Private members

        private IParameterServerDN _server;
        private string _application;
        private object _pendingValue;

        #endregion

        public event EventHandler<ValueChangeEventArgs> ValueChangeEvent;

        public string Name { get; private set; }

        /// <summary>
        /// Names the proxy.
        /// </summary>
        /// <returns>This proxy, to add to a <see cref="ParameterProxySet"/>.</returns>
        public ParameterProxy Initialize(string name)
        {
            Name = name;
            return this;
        }

        /// <summary>
        /// The server's current value, or null.
        /// </summary>
        public object GetValue()
        {
            return _server == null ? null : _server.GetValue(_application, Name);
        }

        public void SetValue(object value)
        {
            _pendingValue = value;
        }

        /// <summary>
        /// Writes the value set last to the server.
        /// </summary>
        public void AcceptChanges()
        {
            if (_server != null)
            {
                _server.SetValue(_application, Name, _pendingValue, ChangeType.Update);
            }
        }

        public bool IsValid()
        {
            return _server != null && GetValue() != null;
        }

        internal void Subscribe(IParameterServerDN server, string application)
        {
            Unsubscribe();
            _server = server;
            _application = application;
            server.Advise(application, Name, this);
            Poll();
        }

        internal void Unsubscribe()
        {
            if (_server != null)
            {
                _server.Unadvise(_application, Name, this);
                _server = null;
            }
        }

        internal void Poll()
        {
            var value = GetValue();
            if (value != null)
            {
                Notify(value, ChangeType.Update);
            }
        }

        /// <summary>
        /// Called by the server on each write.
        /// </summary>
        public void Notify(object value, ChangeType changeType)
        {
            var handler = ValueChangeEvent;
            if (handler != null)
            {
                handler(this, new ValueChangeEventArgs(value, changeType));
            }
        }
    }

    #region Typed proxies

    public class IntParameterProxy : ParameterProxy, IIntParameterProxy
    {
        public new int GetValue()
        {
            var value = base.GetValue();
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public void SetValue(int value)
        {
            base.SetValue(value);
        }
    }

    public class DoubleParameterProxy : ParameterProxy, IDoubleParameterProxy
    {
        public new double GetValue()
        {
            var value = base.GetValue();
            return value == null ? 0.0 : Convert.ToDouble(value);
        }

        public void SetValue(double value)
        {
            base.SetValue(value);
        }
    }

    /// <summary>
    /// A boolean parameter; its value travels as int 1 or 0.
    /// </summary>
    public class BoolParameterProxy : ParameterProxy, IBoolParameterProxy
    {
        public new bool GetValue()
        {
            var value = base.GetValue();
            return value != null && Convert.ToInt32(value) != 0;
        }

        public void SetValue(bool value)
        {
            base.SetValue(value ? 1 : 0);
        }
    }

    public class StringParameterProxy : ParameterProxy, IStringParameterProxy
    {
        public new string GetValue()
        {
            var value = base.GetValue();
            return value == null ? null : value.ToString();
        }

        public void SetValue(string value)
        {
            base.SetValue(value);
        }
    }

    public class DoubleArrayParameterProxy : ParameterProxy
    {
        public new double[] GetValue()
        {
            return base.GetValue() as double[];
        }
    }

    #endregion

    /// <summary>
    /// Proxies that are subscribed together to one application.
    /// </summary>
    public class ParameterProxySet : IParameterProxySet
    {
        private readonly IParameterServerDN _server;
        private readonly List<ParameterProxy> _proxies = new List<ParameterProxy>();
        private bool _subscribed;

        public ParameterProxySet(IParameterServerDN server)
        {
            _server = server;
        }

        public void Add(ParameterProxy proxy)
        {
            _proxies.Add(proxy);
        }

        /// <summary>
        /// Subscribes every proxy; each current value is delivered as an update.
        /// </summary>
        public void Subscribe(string application)
        {
            _subscribed = true;
            foreach (var proxy in _proxies)
            {
                proxy.Subscribe(_server, application);
            }
        }

        public void Unsubscribe()
        {
            _subscribed = false;
            foreach (var proxy in _proxies)
            {
                proxy.Unsubscribe();
            }
        }

        public bool IsValid()
        {
            return _subscribed;
        }

        /// <summary>
        /// Delivers the current values again.
        /// </summary>
        public void PollValues(string application)
        {
            foreach (var proxy in _proxies)
            {
                proxy.Poll();
            }
        }
    }
}
