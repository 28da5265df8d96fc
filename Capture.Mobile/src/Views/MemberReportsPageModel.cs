namespace Capture.Mobile.Views
{
    /// <summary>
    /// Page model for the reports of one child, or of the signed-in person's key children when no
    /// child is given. Key children's reports open in the person's own role; a child's reports
    /// open as admin when the person holds that role.
    /// </summary>
    public class MemberReportsPageModel : ReportsPageModel
    {
        public MemberReportsPageModel(string memberId, bool forKeyMember = false)
            : base(string.IsNullOrEmpty(memberId) ? "#compilereports" : "#compilereports/" + memberId, !forKeyMember)
        {
        }
    }
}
