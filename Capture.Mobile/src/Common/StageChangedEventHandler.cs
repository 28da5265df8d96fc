/*
 * Declares the handler signature for notifications carrying a sender and an Event.
 */
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.Common
{
    public delegate void StageChangedEventHandler(object sender, Event e);
}
