/*
 * Subject and body text for one transmission type. The type is a readonly field fixed at
 * construction, while the texts stay settable.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    public class AlternativeContents
    {
        public readonly AlternativeTransmissionType TransmissionType;
        public string SubjectText { get; set; }
        public string BodyText { get; set; }

        public AlternativeContents(AlternativeTransmissionType transmissionType)
        {
            this.TransmissionType = transmissionType;
        }
    }
}
