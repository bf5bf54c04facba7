// Stand-in for SkiaSharp.Extended.Svg's SKSvg (not served here): Load(Stream) hands the SVG on to the
// served Svg.Skia and returns the SKPicture it draws.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        public SKPicture Load(Stream stream)
        {
            return _svg.Load(stream);
        }
    }
}
