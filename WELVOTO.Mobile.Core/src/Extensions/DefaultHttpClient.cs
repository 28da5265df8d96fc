/*
 * An HttpClient whose handler unpacks gzip and deflate responses, so callers read plain content
 * without decompressing it themselves.
 */
using System.Net;
using System.Net.Http;

namespace WELVOTO.Mobile.Core.Extensions
{
    public class DefaultHttpClient
        : HttpClient
    {
        /// <summary>
        /// Each read builds a fresh handler, which the base constructor receives and keeps for the
        /// client's lifetime.
        /// </summary>
        private static HttpClientHandler DefaultHandler
        {
            get
            {
                return new HttpClientHandler()
                {
                    AutomaticDecompression = DecompressionMethods.Deflate |
                                             DecompressionMethods.GZip
                };
            }
        }

        public DefaultHttpClient() : base(DefaultHandler)
        {
        }
    }
}
