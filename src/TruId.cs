/*
 * Identifies a TRU state by major and minor id plus an optional sub id. OnOffSubscriber builds it
 * from a "major,minor[:sub]" message, leaving SubId null when absent.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class TruId : ITruId
    {
        public TruId(int majorId, int minorId, int? subId)
        {
            MajorId = majorId;
            MinorId = minorId;
            SubId = subId;
        }
        #region Implementation of ITruId

        public int MajorId { get; internal set; }
        public int MinorId { get; internal set; }

        public int? SubId { get; internal set; }

        #endregion
    }
}
