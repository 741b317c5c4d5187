// Stand-in for the sonar's data-source management (Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement):
// the manager that says which application is the active data source, and a remote application.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;

namespace Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement
{
    public interface IDataSourceObserver
    {
        void NotifyActiveSourceChanged(string bstrServerApplication);
    }

    public interface IDataSourceObserver2
    {
        void NotifyActiveSourceAccessLevelChanged(object serverApplication);
        void NotifyActiveSourceApplicationChanged(object serverApplication);
    }

    /// <summary>
    /// Keeps the observers of the active data source.
    /// </summary>
    [Guid("6A0C3E21-5B7D-4F02-9E41-2C1D7B8A9F04")]
    public interface IDataSourceManager
    {
        void AddDataSourceObserver(IDataSourceObserver observer);
        void RemoveDataSourceObserver(IDataSourceObserver observer);
    }

    /// <summary>
    /// An application that can be the data source, such as a data player.
    /// </summary>
    public interface IRemoteApplication
    {
        string UniqueName { get; }
    }

    /// <summary>
    /// In-memory data-source manager.
    /// </summary>
    public class DataSourceManager : IDataSourceManager
    {
        private readonly List<IDataSourceObserver> _observers = new List<IDataSourceObserver>();

        /// <summary>
        /// Adds an observer; one added again is still told once.
        /// </summary>
        public void AddDataSourceObserver(IDataSourceObserver observer)
        {
            if (!_observers.Contains(observer))
            {
                _observers.Add(observer);
            }
        }

        /// <summary>
        /// Removes an observer; it is told no more.
        /// </summary>
        public void RemoveDataSourceObserver(IDataSourceObserver observer)
        {
            _observers.Remove(observer);
        }

        /// <summary>
        /// Makes an application the active source and tells every observer.
        /// </summary>
        public void SetActiveSourceApplication(IRemoteApplication application)
        {
            foreach (var observer in _observers.ToArray())
            {
                observer.NotifyActiveSourceChanged(application.UniqueName);
                var observer2 = observer as IDataSourceObserver2;
                if (observer2 != null)
                {
                    observer2.NotifyActiveSourceApplicationChanged(application);
                }
            }
        }
    }

    /// <summary>
    /// A remote application that serves its processing manager by interface GUID.
    /// </summary>
    public class RemoteApplication : IRemoteApplication, IObjectServiceProvider
    {
        private readonly IProcessedDataPublisher _processingManager;

        public RemoteApplication(string uniqueName, IProcessedDataPublisher processingManager)
        {
            UniqueName = uniqueName;
            _processingManager = processingManager;
        }

        public string UniqueName { get; private set; }

        public void QueryService(ref Guid serviceGuid, out object service)
        {
            service = serviceGuid == typeof(IProcessedDataPublisher).GUID ? _processingManager : null;
        }
    }
}
