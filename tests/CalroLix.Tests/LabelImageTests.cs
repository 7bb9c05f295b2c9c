using SharedClasses.CustomControls;
using SharedClasses.Utilities;
using SkiaSharp;
using Xunit;

namespace CalroLix.Tests
{
    public class LabelImageTests
    {
        private static SKBitmap TwoRowBitmap()
        {
            // 10 x 2: the top row black from x 0 to 8, the bottom row white but for x 9.
            var bitmap = new SKBitmap(10, 2);
            bitmap.Erase(SKColors.White);
            for (int x = 0; x <= 8; x++) bitmap.SetPixel(x, 0, SKColors.Black);
            bitmap.SetPixel(9, 1, new SKColor(90, 90, 90));
            return bitmap;
        }

        [Fact]
        public void HistoryImageSurvivesBase64RoundTrip()
        {
            using var bitmap = TwoRowBitmap();

            using var decoded = EncodeDecodeLogic.DecodeBase64(EncodeDecodeLogic.EncodeToBase64(bitmap));

            Assert.Equal(10, decoded.Width);
            Assert.Equal(2, decoded.Height);
            Assert.Equal(SKColors.Black, decoded.GetPixel(8, 0));
            Assert.Equal(SKColors.White, decoded.GetPixel(9, 0));
        }

        [Fact]
        public void ZplGraphicHoldsOneBitPerPixelRowByRow()
        {
            using var bitmap = TwoRowBitmap();

            var zpl = new ZPLConverter { CompressHex = false, BlacknessLimitPercentage = 50 }.ConvertfromImg(bitmap);

            // 2 bytes a row, 2 rows; a grey of 65% darkness passes the 50% limit.
            Assert.Equal("~DGR:DOW.GRF,4,2,\nFF80\n0040\n", zpl);
        }
    }
}
