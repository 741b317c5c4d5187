using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy.Utils
{
    /// <summary>
    /// Contains diverse extensions used by the solution
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Clones a list containing things that inherits ICloneable.
        /// </summary>
        /// <param name="listToClone">List to clone.</param>
        /// <returns>Copy of the list given.</returns>
        public static List<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            // Every item is cloned, so the new list shares no items with the old one. A null item
            // throws NullReferenceException and a null list throws ArgumentNullException.
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

        /// <summary>
        /// Deserializes a TVG data packet
        /// </summary>
        /// <param name="dataIn">The data.</param>
        /// <returns>The <see cref="StructTvgPowerAngle"/>.</returns>
        public static StructTvgPowerAngle Deserialize(this byte[] dataIn)
        {
            // The array is pinned so the collector cannot move it while PtrToStructure reads from
            // its address. dataIn must hold at least Marshal.SizeOf(typeof(StructTvgPowerAngle))
            // bytes.
            GCHandle handle = GCHandle.Alloc(dataIn, GCHandleType.Pinned);
            var tvgDataIn = (StructTvgPowerAngle)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(StructTvgPowerAngle));
            handle.Free();
            return tvgDataIn;
        }
    }
}
