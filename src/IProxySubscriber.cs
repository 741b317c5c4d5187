/*
 * Base contract for proxy subscribers: a settable server application prefix, plus calls that set
 * up subscriptions and close all of them.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;



namespace Lornevia.ViewManagement.ProcessProxy
{ 
    public interface IProxySubscriber
    {
        string ServerApplicationPrefix { get; set; }
        void SetupSubscription();
        void CloseAllSubscriptions();
    }
}
