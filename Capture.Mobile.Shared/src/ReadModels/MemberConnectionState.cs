/*
 * Immutable snapshot of one member connection: member type, sharing and update flags, the date it
 * was actioned, and how it was linked. All five are readonly fields set once by the constructor.
 * DateActioned is nullable, so it may be absent.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class MemberConnectionState
    {
        public readonly bool SharingEnabled;
        public readonly bool ReceiveUpdates;
        public readonly DateTime? DateActioned;
        public readonly MemberType MemberType;
        public readonly LinkedByType LinkedBy;

        public MemberConnectionState(
            MemberType memberType,
            bool sharingEnabled,
            bool receiveUpdates,
            DateTime? dateActioned,
            LinkedByType linkedBy)
        {
            this.MemberType = memberType;
            this.SharingEnabled = sharingEnabled;
            this.ReceiveUpdates = receiveUpdates;
            this.DateActioned = dateActioned;
            this.LinkedBy = linkedBy;
        }
    }
}
