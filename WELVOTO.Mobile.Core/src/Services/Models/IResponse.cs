namespace WELVOTO.Mobile.Core.Services.Models
{
    /// <summary>
    /// A reply that carries the server's message.
    /// </summary>
    public interface IResponse
    {
        string Message { get; set; }
    }
}
