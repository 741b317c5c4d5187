/*
 * Fetches a typed service from a parameter server through its COM service-provider interface,
 * keyed by the requested type's GUID; failures are traced as warnings and rethrown.
 */
using System;

using System.Runtime.InteropServices;
using System.Diagnostics;


using System.Runtime.CompilerServices;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.Object;

namespace Lornevia.ViewManagement.ProcessProxy.Utils
{ 
    public static class WinsonHelper
    {
        public static TService GetService<TService>(IParameterServerDN parameterServer)
                        
        {
            try
            {
 
                object service = null;
                // For COM interfaces, this is the GUID from their Guid attribute.
                Guid serviceGuid = typeof(TService).GUID;
                // A null server passes this cast and fails on the call below, landing in the
                // catch.
                IObjectServiceProvider provider = (IObjectServiceProvider)parameterServer;
                provider.QueryService(ref serviceGuid, out service);

                return (TService)service;
            }
            catch (Exception exception)
            {
                Trace.TraceWarning( exception.Message);
                throw exception;
            }
        }
    }
}
