using System;

namespace WELVOTO.Mobile.Models.Transport
{
    /// <summary>
    /// Represents standard object returned from REST calls
    /// </summary>
    public class Response
    {
        /// <summary>
        /// Message stays null unless the server reports an error.
        /// </summary>
        public Response()
        {
        }

        /// <summary>
        /// If a error ocurred, it will be sent here.
        /// </summary>
        public String Message { get; set; }
    }
}
