using System;
using SkiaSharp;

namespace SharedClasses.Utilities
{
    /// <summary>
    /// Label images stored in history as Base64 text of their PNG bytes.
    /// </summary>
    public static class EncodeDecodeLogic
    {
        public static string EncodeToBase64(SKBitmap bitmap)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                return Convert.ToBase64String(data.ToArray());
            }
        }

        public static SKBitmap DecodeBase64(string base64) => SKBitmap.Decode(Convert.FromBase64String(base64));
    }
}
