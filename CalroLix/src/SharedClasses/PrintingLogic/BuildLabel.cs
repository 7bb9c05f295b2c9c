using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalroLix.DataSources;
using Newtonsoft.Json;
using SharedClasses.DataSource;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SkiaSharp;

namespace SharedClasses.ViewModel
{
    /// <summary>
    /// Builds one food label for the active printer: works out the expiry, the text of each
    /// template element, a preview bitmap of the label, and the ZPL field block (PrintCopy) that
    /// BuildData wraps into a format.
    /// Element equations, in braces: {Name}, {Category}, {PrepDate}, {ExpDate}, {ThawDate},
    /// {ShelfLife}, {DOW}, {Reprint} (the [*REPRINT*] marker, shown on reprints only), {Prompt}
    /// (the text typed for that prompt); any other equation prints the element's Text. For
    /// dates, Text is the format.
    /// An element named DOWGraphic is the day-of-week bar.
    /// </summary>
    public class BuildLabel
    {
        public const string DowGraphicField = "DOWGraphic";
        private const string ReprintMarker = "[*REPRINT*]";

        public int numberofDotsPerInchFor300DPIPrinter = (int)PrinterDpi.Brother4Inches;
        public int LabelWidthInInch { get; private set; }
        public int LabelHeightInInch { get; private set; }
        public int BitmapWidth_zpl { get; private set; }
        public int BitmapHeight_zpl { get; private set; }
        /// <summary>Thickness of the day-of-week bar in dots.</summary>
        public int DowBarHeight { get; private set; } = 40;
        public int DowBarWidth_zpl { get; private set; }
        public int DowBarHeight_zpl { get; private set; }
        public int DowPosX_zpl { get; private set; }
        public int DowPosY_zpl { get; private set; }
        public DateTime ExpDate { get; private set; }
        public string DOW { get; private set; }
        public string PrintCopy { get; private set; } = string.Empty;
        public Printers psd { get; private set; } = new Printers { Amplification = 1 };

        public Task<SKBitmap> CreateLabelPreview(FoodItemsDisplay fid)
        {
            return Task.Run(() => Create(fid));
        }

        private SKBitmap Create(FoodItemsDisplay fid)
        {
            var printer = PrinterSetupDataSource.GetActivePrinterSetup();
            psd = PrinterDataSource.GetPrinters().FirstOrDefault(p => p.PrinterId == printer.PrinterId) ?? psd;
            bool batchTemplate = fid.IsBatchPrint && fid.LabelTemplateId > 0;
            var labelType = LabelTypeDataSource.GetLabelType(printer, batchTemplate ? fid.LabelTypeId : 0);
            var elements = LabelElementDataSource.GetLabelElements(batchTemplate ? fid.LabelTemplateId : printer.LabelTemplateId);
            int dpi = (int)printer.GetPrinterDpi();
            BitmapWidth_zpl = (int)labelType.LabelWidth;
            BitmapHeight_zpl = (int)labelType.LabelHeight;
            LabelWidthInInch = (int)Math.Round(labelType.LabelWidth / dpi);
            LabelHeightInInch = (int)Math.Round(labelType.LabelHeight / dpi);

            var now = DateTime.Now;
            var prep = FoodItemPrepDataSource.GetSingleFoodItemPrep(fid.FoodItemId);
            var item = FoodItemDataSource.GetSingleFoodItem(fid.FoodItemId);
            ExpDate = Expiry(prep, now);
            DOW = ExpDate.ToString("dddd", CultureInfo.CurrentCulture).ToUpperInvariant();
            var prompts = SavedPrompts();

            var bitmap = new SKBitmap(Math.Max(BitmapWidth_zpl, 1), Math.Max(BitmapHeight_zpl, 1));
            var zpl = new StringBuilder();
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            {
                canvas.Clear(SKColors.White);
                foreach (var element in elements)
                {
                    if (element.FieldName == DowGraphicField)
                    {
                        DowPosX_zpl = element.PosX;
                        DowPosY_zpl = element.PosY;
                        DowBarHeight = element.Height > 0 ? element.Height : DowBarHeight;
                        DowBarWidth_zpl = DowBarHeight;
                        DowBarHeight_zpl = element.Width > 0 ? element.Width : BitmapWidth_zpl;
                        using (var bar = AddBlackBar_ZPL(DowBarHeight_zpl, DowBarHeight, DOW, DowBarHeight_zpl, false))
                            canvas.DrawBitmap(bar, element.PosX, element.PosY);
                        continue;
                    }
                    string text = ElementText(element, fid, item, prep, now, prompts);
                    if (string.IsNullOrEmpty(text)) continue;
                    float size = element.FontSize > 0 ? element.FontSize : 24;
                    zpl.Append(ZplField(element, text, (int)size));
                    // The reprint marker stays in the ZPL (BuildData strips it from first prints)
                    // and shows in the preview of a reprint only.
                    if (text == ReprintMarker && !fid.IsReprint) continue;
                    paint.TextSize = size;
                    canvas.Save();
                    canvas.RotateDegrees((float)element.Rotation, element.PosX, element.PosY);
                    canvas.DrawText(text, element.PosX, element.PosY + size, paint);
                    canvas.Restore();
                }
            }
            PrintCopy = zpl.ToString();
            return bitmap;
        }

        /// <summary>
        /// From the item's prep data: the end of the shift NumShifts shifts on, else the end of day
        /// EOD, else now plus the shelf life in days, hours or minutes.
        /// </summary>
        private static DateTime Expiry(FoodItemPrep prep, DateTime now)
        {
            if (prep == null) return now;
            if (prep.NumShifts > 0)
            {
                var shift = new ShiftLogic();
                shift.getShiftLogic(prep);
                if (shift.ShiftExpDate != default) return shift.ShiftExpDate;
            }
            var shelfLife = new ShelfLifeLogic(prep.ShelfLifeDays, prep.ShelfLifeHours, prep.ShelfLifeMinutes, new EquationDateFormat(), prep.Eod);
            return prep.Eod > 0 ? shelfLife.GetEndOfDayDateTime(now, prep.Eod) : now.AddMilliseconds(shelfLife.ShelfLifeValueMili);
        }

        private static List<PromptFields> SavedPrompts()
        {
            var saved = UserInfoDataSource.GetUserInfo("PromptFieldContent")?.Value;
            return string.IsNullOrWhiteSpace(saved) ? new List<PromptFields>() : JsonConvert.DeserializeObject<List<PromptFields>>(saved) ?? new List<PromptFields>();
        }

        private string ElementText(LabelElement element, FoodItemsDisplay fid, FoodItem item, FoodItemPrep prep, DateTime now, List<PromptFields> prompts)
        {
            var edf = new EquationDateFormat();
            string format = string.IsNullOrWhiteSpace(element.Text) ? "MM/dd/yy HH:mm" : element.Text;
            string equation = element.Equation ?? string.Empty;
            if (element.IsPromtEnable)
            {
                return prompts.FirstOrDefault(p => p.LabelElementId == element.LabelElementId || p.Equation == equation)?.PromptText ?? string.Empty;
            }
            switch (equation.Replace("{", "").Replace("}", ""))
            {
                case "Name": return fid.Description ?? item?.PrimaryDescription;
                case "Category": return fid.CategoryDesc ?? CategoryDataSource.GetCategory(item?.CategoryId ?? 0)?.Description;
                case "PrepDate": return edf.FormatDateTime(now, format);
                case "ExpDate": return edf.FormatDateTime(ExpDate, format);
                case "ThawDate":
                    var thaw = new ThawLogic(prep?.ThawDays ?? 0, prep?.ThawHours ?? 0, prep?.ThawMinutes ?? 0, edf);
                    return edf.FormatDateTime(EquationDateFormat.FormatDateFromEpoch(thaw.ModifiedMili), format);
                case "ShelfLife": return prep == null ? null : new ShelfLifeLogic(prep.ShelfLifeDays, prep.ShelfLifeHours, prep.ShelfLifeMinutes, edf, prep.Eod).ShelfLifeValue?.Trim();
                case "DOW": return DOW;
                case "Reprint": return ReprintMarker;
                default: return element.Text;
            }
        }

        private static string ZplField(LabelElement element, string text, int size)
        {
            // ZPL orientation by quarter turns: N normal, R 90, I 180, B 270 degrees.
            int quarterTurns = (((int)element.Rotation % 360 + 360) % 360) / 90;
            char orientation;
            if (quarterTurns == 1)
            {
                orientation = 'R';
            }
            else if (quarterTurns == 2)
            {
                orientation = 'I';
            }
            else if (quarterTurns == 3)
            {
                orientation = 'B';
            }
            else
            {
                orientation = 'N';
            }
            var field = new StringBuilder().Append("^FO").Append(element.PosX).Append(',').Append(element.PosY);
            if (!string.IsNullOrWhiteSpace(element.BarcodeFormat))
            {
                field.Append("^BY2^BC").Append(orientation).Append(',').Append(element.Height > 0 ? element.Height : size * 2).Append(",Y,N");
            }
            else
            {
                field.Append("^A0").Append(orientation).Append(',').Append(size).Append(',').Append(size);
            }
            return field.Append("^FD").Append(text).Append("^FS").ToString();
        }

        /// <summary>
        /// A bar width by height dots with the day name along its longer side: white on black, or
        /// black on white when inverted.
        /// </summary>
        public SKBitmap AddBlackBar_ZPL(int width, int height, string day, int length, bool inverted)
        {
            var bar = new SKBitmap(Math.Max(width, 1), Math.Max(height, 1));
            float thickness = Math.Min(width, height);
            using (var canvas = new SKCanvas(bar))
            using (var paint = new SKPaint { Color = inverted ? SKColors.Black : SKColors.White, IsAntialias = true, TextSize = thickness * 0.7f, TextAlign = SKTextAlign.Center })
            {
                canvas.Clear(inverted ? SKColors.White : SKColors.Black);
                canvas.Translate(width / 2f, height / 2f);
                if (height > width) canvas.RotateDegrees(90);
                canvas.DrawText(day ?? string.Empty, 0, thickness * 0.25f, paint);
            }
            return bar;
        }

        /// <summary>Turns a bitmap by a quarter turn (90 or -90 degrees), swapping its sides.</summary>
        public SKBitmap BitmapRotate(SKBitmap bitmap, int degrees)
        {
            var rotated = new SKBitmap(bitmap.Height, bitmap.Width);
            using (var canvas = new SKCanvas(rotated))
            {
                canvas.Clear(SKColors.White);
                canvas.Translate(degrees > 0 ? bitmap.Height : 0, degrees > 0 ? 0 : bitmap.Width);
                canvas.RotateDegrees(degrees);
                canvas.DrawBitmap(bitmap, 0, 0);
            }
            return rotated;
        }
    }
}
