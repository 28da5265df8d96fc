/*
 * The channel numberings differ: SMS is 1 in AlternativeTransmissionType but 2 in
 * TransmissionType.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum AlternativeTransmissionType
    {
        SMS  = 1,
        EMail = 2
    }

    public enum TransmissionType
    {
        App = 0,
        Email = 1,
        SMS = 2,
    }
}
