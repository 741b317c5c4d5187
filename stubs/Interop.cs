// Stand-in for the sonar's interop interfaces (Lornevia.CommonAndInterfaces.Interop.Object and .GlobalDisplay).
using System;

namespace Lornevia.CommonAndInterfaces.Interop.Object
{
    /// <summary>
    /// Serves objects by interface GUID.
    /// </summary>
    public interface IObjectServiceProvider
    {
        void QueryService(ref Guid serviceGuid, out object service);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.GlobalDisplay
{
    /// <summary>
    /// The global display control of the viewer; it hands out its units by name.
    /// </summary>
    public interface IGlobalDisplayCtrl
    {
        void GetUnitPtr(string unitName, ref object unit);
    }
}
