/*
 * Declares the handler signature for events that carry ChannelParcelEventArgs.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    public delegate void ChannelParcelHandler(object sender, ChannelParcelEventArgs e);
}
