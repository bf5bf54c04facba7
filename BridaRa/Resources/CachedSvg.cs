/*
 * Loads SVG pictures from the assembly's embedded resources once each and keeps them.
 */
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using System;
using System.IO;
using System.Reflection;

namespace BridaRa.Resources
{
    /// <summary>
    /// Provides a set of cached svg files from embedded resources.
    /// </summary>
    public static class CachedSvg
    {
        /// <summary>
        /// Lazy runs the load only on first access to QrCode, and later reads return the same
        /// picture.
        /// </summary>
        private static readonly Lazy<SKPicture> QrCodeLazy = new Lazy<SKPicture>(() => LoadEmbeddedResource("qr_code"));

        public static SKPicture QrCode => QrCodeLazy.Value;

        private static SKPicture LoadEmbeddedResource(string name)
        {
            var svg = new SKSvg();
            var assembly = typeof(CachedSvg).GetTypeInfo().Assembly;

            // For example, "qr_code" resolves to the resource name BridaRa.Resources.qr_code.svg.
            var path = $"BridaRa.Resources.{name}.svg";

            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return svg.Load(stream);
            }
        }
    }
}
