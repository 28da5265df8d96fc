/*
 * Member kinds: Unknown is 0, OrganisationMember 1 and ProxyMember 2.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public enum MemberType
    {
        Unknown = 0,

        OrganisationMember = 1,

        ProxyMember = 2
    }
}
