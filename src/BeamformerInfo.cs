using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class BeamformerInfo : IBeamformerInfo
    {
        public BeamformerInfo(string info)
        {
            string[] ar = info.Split(new[]{':'});
            if (ar.Length == 2)
            {
                Name = ar[1];
                IpAddress = ar[0];
            }
        }

        #region Implementation of IBeamformerInfo

        public string Name { get; internal set; }
        public string IpAddress { get; internal set; }

        #endregion
    }
}
