/*
 * Wraps another HttpContent and writes its bytes to the request stream in fixed-size chunks. After
 * each chunk is read, it calls a progress callback with the running byte count and the total. The
 * constructor copies the inner content's headers, and TryComputeLength reports the inner
 * Content-Length, so the wrapper presents the same type and length. The wrapper owns the inner
 * content and disposes it along with itself.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace WELVOTO.Mobile.Core.Extensions
{
    class ProgressableStreamContent : HttpContent
    {
        /// <summary>
        /// 20 KB chunks are used when no size is given.
        /// </summary>
        private const int defaultBufferSize = 20 * 1024;
        private HttpContent content;
        private int bufferSize;
        private Action<long, long> progress;

        public ProgressableStreamContent(HttpContent content, Action<long, long> progress) :
            this(content, defaultBufferSize, progress) { }

        public ProgressableStreamContent(HttpContent content, int bufferSize, Action<long, long> progress)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (bufferSize <= 0)
            {
                throw new ArgumentOutOfRangeException("bufferSize");
            }

            this.content = content;
            this.bufferSize = bufferSize;
            this.progress = progress;

            foreach (var h in content.Headers)
            {
                this.Headers.Add(h.Key, h.Value);
            }
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return Task.Run(async () =>
            {
                var buffer = new Byte[this.bufferSize];
                long size;
                // size stays 0 when the inner length is unknown, so the callback then receives 0
                // as the total.
                TryComputeLength(out size);

                var uploaded = 0;

                using (var sinput = await this.content.ReadAsStreamAsync())
                {
                    while (true)
                    {
                        var length = sinput.Read(buffer, 0, buffer.Length);
                        if (length <= 0) break;

                        uploaded += length;
                        // Progress is reported after a chunk is read but before it is written.
                        progress?.Invoke(uploaded, size);

                        stream.Write(buffer, 0, length);
                        stream.Flush();
                    }
                }

                stream.Flush();
            });
        }

        protected override bool TryComputeLength(out long length)
        {
            length = content.Headers.ContentLength.GetValueOrDefault();
            // True only when the inner length is known, so the request declares it as its Content-Length.
            return content.Headers.ContentLength.HasValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
