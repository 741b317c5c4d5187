/*
 * Holds a beamformer's name and IP address, parsed from one colon-separated string passed to the
 * constructor.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class BeamformerInfo : IBeamformerInfo
    {
        public BeamformerInfo(string info)
        {
            // Input "address:name" splits into exactly two parts: index 0 becomes IpAddress and
            // index 1 Name. Any other count, such as an empty string or one with extra colons,
            // leaves both null.
            string[] ipAddressAndName = info.Split(new[]{':'});
            if (ipAddressAndName.Length == 2)
            {
                Name = ipAddressAndName[1];
                IpAddress = ipAddressAndName[0];
            }
        }

        #region Implementation of IBeamformerInfo

        public string Name { get; internal set; }
        public string IpAddress { get; internal set; }

        #endregion
    }
}
