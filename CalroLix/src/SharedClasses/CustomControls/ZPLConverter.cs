using System.Text;
using SkiaSharp;

namespace SharedClasses.CustomControls
{
    /// <summary>
    /// Turns a bitmap into a ZPL ~DG download stored as R:DOW.GRF, recalled by a label with
    /// ^XGR:DOW.GRF. A pixel prints black when its darkness reaches BlacknessLimitPercentage;
    /// transparent pixels stay white.
    /// </summary>
    public class ZPLConverter
    {
        public bool CompressHex { get; set; }

        public int BlacknessLimitPercentage { get; set; } = 50;

        public string ConvertfromImg(SKBitmap image)
        {
            int bytesPerRow = (image.Width + 7) / 8;
            var body = new StringBuilder();
            string previousRow = null;
            for (int y = 0; y < image.Height; y++)
            {
                var row = new StringBuilder(bytesPerRow * 2);
                for (int byteIndex = 0; byteIndex < bytesPerRow; byteIndex++)
                {
                    int value = 0;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        int x = byteIndex * 8 + bit;
                        if (x < image.Width && IsBlack(image.GetPixel(x, y)))
                        {
                            value |= 0x80 >> bit;
                        }
                    }
                    row.Append(value.ToString("X2"));
                }
                string hex = row.ToString();
                // Compressed, a row equal to the one before is sent as ':'.
                body.Append(CompressHex ? (hex == previousRow ? ":" : Compress(hex)) : hex).Append('\n');
                previousRow = hex;
            }
            return $"~DGR:DOW.GRF,{bytesPerRow * image.Height},{bytesPerRow},\n{body}";
        }

        private bool IsBlack(SKColor color)
        {
            if (color.Alpha == 0) return false;
            int darkness = 100 - (color.Red + color.Green + color.Blue) * 100 / (3 * 255);
            return darkness >= BlacknessLimitPercentage;
        }

        /// <summary>
        /// ZPL's ASCII compression: a run of one hex digit is its count in letters (G..Y for 1 to
        /// 19, g..z for 20 to 400) then the digit; trailing zeros become ',' and trailing F's '!'.
        /// </summary>
        private static string Compress(string hex)
        {
            string trimmed = hex.TrimEnd('0');
            string tail = trimmed.Length < hex.Length ? "," : string.Empty;
            if (tail.Length == 0)
            {
                trimmed = hex.TrimEnd('F');
                tail = trimmed.Length < hex.Length ? "!" : string.Empty;
            }
            var result = new StringBuilder();
            for (int i = 0; i < trimmed.Length;)
            {
                int run = 1;
                while (i + run < trimmed.Length && trimmed[i + run] == trimmed[i]) run++;
                result.Append(RunCount(run)).Append(trimmed[i]);
                i += run;
            }
            return result.Append(tail).ToString();
        }

        private static string RunCount(int count)
        {
            var code = new StringBuilder();
            for (; count > 400; count -= 400) code.Append('z');
            if (count >= 20) code.Append((char)('g' + count / 20 - 1));
            if (count % 20 > 1) code.Append((char)('G' + count % 20 - 1));
            else if (count % 20 == 1 && code.Length > 0) code.Append('G');
            return code.ToString();
        }
    }
}
