/*
 * Ways a link was made, from Unknown at 0 to SystemAdmin at 6; LinkRequest and MemberCode are 1
 * and 2.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public enum LinkedByType
    {
        Unknown = 0,

        LinkRequest = 1,

        MemberCode = 2,

        OrganisationCreatedProxy = 3,

        OrganisationCreatedProxyMember = 4,

        OrganisationConnectedMembers = 5,

        SystemAdmin = 6,
    }
}
