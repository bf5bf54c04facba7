using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace Common.Xamarin.SkiaSharp
{
    /// <summary>
    /// Shows an SKPicture (a drawn vector image, e.g. a loaded SVG), scaled to fit the view. The
    /// picture is drawn to a PNG when the platform first asks for the image.
    /// </summary>
    public class SKPictureView : ContentView
    {
        /// <summary>
        /// Pixels drawn per picture unit, so the image stays sharp on dense screens.
        /// </summary>
        private const float RenderScale = 3f;

        public static readonly BindableProperty SKPictureProperty =
            BindableProperty.Create(nameof(SKPicture), typeof(SKPicture), typeof(SKPictureView),
                propertyChanged: (bindable, oldValue, newValue) => ((SKPictureView)bindable).ShowPicture((SKPicture)newValue));

        private readonly Image _image = new Image { Aspect = Aspect.AspectFit };

        public SKPictureView()
        {
            Content = _image;
        }

        public SKPicture SKPicture
        {
            get => (SKPicture)GetValue(SKPictureProperty);
            set => SetValue(SKPictureProperty, value);
        }

        private void ShowPicture(SKPicture picture)
        {
            _image.Source = picture == null
                ? null
                : new StreamImageSource { Stream = cancellationToken => Task.FromResult(RenderPng(picture)) };
        }

        private static Stream RenderPng(SKPicture picture)
        {
            var bounds = picture.CullRect;
            var width = Math.Max(1, (int)Math.Ceiling(bounds.Width * RenderScale));
            var height = Math.Max(1, (int)Math.Ceiling(bounds.Height * RenderScale));

            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            {
                var canvas = surface.Canvas;
                canvas.Clear(SKColors.Transparent);
                canvas.Scale(RenderScale);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.DrawPicture(picture);

                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return new MemoryStream(data.ToArray());
                }
            }
        }
    }
}
