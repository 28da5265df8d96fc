// Stand-in for Xamarin.FFImageLoading.Svg.Forms (not served here): an SVG image view and an SVG image source that
// reads the SVG from an assembly's embedded resources. Only the members the app uses are here.
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }

    public class SvgImageSource : ImageSource, IStreamImageSource
    {
        public string Resource { get; private set; }

        public Assembly Assembly { get; private set; }

        // With no assembly given, the resource is looked up in the assembly that calls this.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SvgImageSource FromResource(string resource, Assembly assembly = null)
        {
            return new SvgImageSource { Resource = resource, Assembly = assembly ?? Assembly.GetCallingAssembly() };
        }

        public override bool IsEmpty => string.IsNullOrEmpty(Resource);

        public Task<Stream> GetStreamAsync(CancellationToken userToken = default(CancellationToken))
        {
            return Task.FromResult(Assembly.GetManifestResourceStream(Resource));
        }
    }
}
