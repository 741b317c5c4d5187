/*
 * Subscriber contract that joins on/off operations, the proxy subscription lifecycle and component
 * info, and exposes an IOnOffAdapter.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public interface IOnOffSubscriber : IOnOffOperation, IProxySubscriber, IComponentInfo
    {
        IOnOffAdapter OnOffAdapter { get; }
    }
}
