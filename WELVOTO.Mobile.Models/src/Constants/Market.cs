namespace WELVOTO.Mobile.Models.Constants
{
    /// <summary>
    /// Lists markets: None is -1, so UK is 0, India 1, USA 2 and UAE 3.
    /// </summary>
    public enum Market
    {
        None = -1,

        UK,

        India,

        USA,

        UAE
    }

}
