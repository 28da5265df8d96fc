namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// A command for the store TStore, which handles it in its Handle method and turns it into events.
    /// </summary>
    public interface IDomainCommand<TStore>
    {
    }
}
