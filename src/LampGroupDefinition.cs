/*
 * Pairs a lamp group with its lamp count. OnOffSubscriber builds these from the
 * semicolon-separated lamp group definition parameter and passes them to the adapter.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class LampGroupDefinition : ILampGroupDefinition
    {
        public LampGroupDefinition(LampGroup lampGroup, int numberOfLamps)
        {
            GroupName = lampGroup;
            NumberOfLamps = numberOfLamps;
        }
        #region Implementation of ILampGroupDefinition

        public LampGroup GroupName { get; internal set; }

        public int NumberOfLamps { get; internal set; }

        #endregion
    }
}
