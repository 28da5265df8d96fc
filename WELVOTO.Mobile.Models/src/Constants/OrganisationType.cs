namespace WELVOTO.Mobile.Models.Constants
{
    /// <summary>
    /// Lists organisation kinds with default values: Nursery 0, Childminder 1, School 2, Club 3.
    /// </summary>
    public enum OrganisationType
    {
        Nursery,

        Childminder,

        School,

        Club
    }

}
