/*
 * Operating modes with explicit integer values: inactive, normal and replay.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    public enum OperationMode : int
    {
        Inactive = 0,
        Normal = 1,
        Replay = 2,
    }
}
