/*
 * Builds the ZPL command text sent to a label printer for one label template. BuildLabelData takes
 * the label type and template from a batch print item or from the printer setup. When the template
 * has a DOWGraphic element, it draws a black bar bitmap and converts it to graphic text. ZPLData
 * writes the format itself: darkness, size and offsets per printer, an optional nutritional
 * border, the DOW graphic recall, a bottom field for tall PrinterType.Brother labels, and the copy
 * count. The graphic text is placed in front of the format, and a copy keeping the reprint markers
 * is saved in ReprintString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SharedClasses.Model;
using SharedClasses.ViewModel;
using SharedClasses.Utilities;
using SkiaSharp;

namespace SharedClasses.PrintingLogic
{
    public class BuildData
    {
        /// <summary>
        /// Static and shared, so each BuildLabelData call overwrites it with the latest label's
        /// full text, reprint markers included.
        /// </summary>
        public static string ReprintString = "";

        /// <summary>
        /// Returns the ZPL text for numOfCopies labels, or an empty string when any step throws.
        /// </summary>
        internal static string BuildLabelData(BuildLabel bl, SharedClasses.Model.PrinterSetup printerSetup, int numOfCopies,SharedClasses.Model.FoodItemsDisplay foodItemsDisplay = null)
        {
            bool? bHasDowGraphic = false;
            try
            {
                var zplGraphicsData = "";
                // A batch print item with a LabelTemplateId above 0 supplies both the label type
                // and the template. Otherwise type id 0 is passed and the printer setup's template
                // is used.
                LabelType labelType = CalroLix.DataSources.LabelTypeDataSource.GetLabelType(printerSetup, (foodItemsDisplay != null && foodItemsDisplay.IsBatchPrint && foodItemsDisplay.LabelTemplateId > 0)?foodItemsDisplay.LabelTypeId:0);
                int labelTemplateId = (foodItemsDisplay != null && foodItemsDisplay.IsBatchPrint && foodItemsDisplay.LabelTemplateId > 0) ? foodItemsDisplay.LabelTemplateId : printerSetup.LabelTemplateId;
                var labelTemplate = CalroLix.DataSources.LabelTemplateDataSource.GetLabelTemplate(labelTemplateId);
                var lbElements = CalroLix.DataSources.LabelElementDataSource.GetLabelElements(labelTemplateId);
                
                SKBitmap finalBitmap = null;
                // Only checks whether any element is named DOWGraphic.
                foreach (SharedClasses.Model.LabelElement labelElement in lbElements)
                {

                    if (labelElement.FieldName == "DOWGraphic")
                    {
                        bHasDowGraphic = true;
                    }

                }
                if (bHasDowGraphic.Value)
                {
                    // Bar length in dots: the Brother4Inch id uses dots per inch times label width
                    // in inches, and other printers use the label type's LabelWidth.
                    int printerWidth = printerSetup.PrinterId == (int)PrinterSizeId.Brother4Inch ? (bl.numberofDotsPerInchFor300DPIPrinter * bl.LabelWidthInInch) : (int)labelType.LabelWidth;
                    if (printerSetup.PrinterType == PrinterType.Brother && labelType.LabelTypeId == 6)
                    {
                        // Label type 6 on PrinterType.Brother trims the width by 16 dots on the
                        // 4-inch id or by 26 on others. For example, a LabelWidth of 832 gives 806
                        // on a non-4-inch id.
                        printerWidth = printerSetup.PrinterId == (int)PrinterSizeId.Brother4Inch ? (int)labelType.LabelWidth - 16 : (int)labelType.LabelWidth - 26;
                    }
                    // The bitmap is DowBarHeight wide and printerWidth tall, a vertical strip that
                    // the rotation below can turn across the label.
                    using (var bitmap = new SKBitmap(bl.DowBarHeight, printerWidth, false))
                    {
                        using (var canvas = new SKCanvas(bitmap))
                        {
                            // The bar from bl's ZPL bar size and DOW value is drawn at the top
                            // left of the strip.
                            using (var black = bl.AddBlackBar_ZPL(bl.DowBarWidth_zpl, bl.DowBarHeight_zpl, bl.DOW, bl.DowBarHeight_zpl, false))
                            {
                                canvas.DrawBitmap(black, 0, 0);

                                // Labels with rotation 0 get the strip turned -90 degrees, and
                                // rotated label types use it as drawn.
                                if (labelType.LabelRotation == 0)
                                {
                                    finalBitmap = bl.BitmapRotate(bitmap, -90);
                                }
                                else
                                {
                                    finalBitmap = bitmap;
                                }
                                var zplConverter = new CustomControls.ZPLConverter
                                {
                                    CompressHex = false,
                                    BlacknessLimitPercentage = 50
                                };
                                                                
                                zplGraphicsData = zplConverter.ConvertfromImg(finalBitmap);
                                // The rotated copy is a bitmap of its own.
                                if (finalBitmap != bitmap)
                                {
                                    finalBitmap.Dispose();
                                }

                                canvas.Dispose();
                                black.Dispose();
                            }
                        }
                    }
                }
                StringBuilder zplPrintData = new StringBuilder();
                // ZPLData gets null batch items. The graphic text is then inserted at position 0,
                // so it comes before the format's ~SD and ^XA.
                zplPrintData.Append(ZPLData(bl, printerSetup, labelType,labelTemplate, numOfCopies,null, lbElements));
                zplPrintData.Insert(0, zplGraphicsData);
                var temp = zplPrintData.ToString();
                // ReprintString keeps the markers, while the returned text drops every
                // "[*REPRINT*]" and "[R]" in any letter case.
                ReprintString = zplPrintData.ToString();
                temp = Regex.Replace(temp, @"(?i)\[\*REPRINT\*\]|\[R\]", "");
                return temp;
            }
            catch (Exception ex) { }
            return string.Empty;


        }




        /// <summary>
        /// Writes one ZPL format from ~SD through ^XZ, or returns an empty string if any step
        /// throws. The offsets come from the printer cross-reference and are null when none is
        /// found, in which case nothing is appended after ^LH or ^LT.
        /// </summary>
        internal static string ZPLData(BuildLabel bl, SharedClasses.Model.PrinterSetup printerSetup, SharedClasses.Model.LabelType labelType, SharedClasses.Model.LabelTemplate labelTemplate, int numOfCopies, IList<BatchItem> batchItems, IList<SharedClasses.Model.LabelElement> labelElements)
        {
            var bmp_w = bl.BitmapWidth_zpl;
            var bmp_h = bl.BitmapHeight_zpl;

            PrinterXref printerXref = CalroLix.DataSources.PrinterXREFDataSource.GetPrinterXREF(printerSetup);
            int? offSet = printerXref?.OffSet;
            int? vOffset = printerXref?.vOffset;
            bool bHasDowGraphic = false;
            try
            {
                int print_Contrast = 0;
                switch (printerSetup.MediaTypeId)
                {
                    case 1:
                        print_Contrast = -10;// DarkLevelForThermalTransfer;
                        break;
                    case 2:
                        print_Contrast = -7;//  DarkLevelForReverseMounted;
                        break;
                    case 3:
                        print_Contrast = 0;//DarkLevelForDirect;
                        break;

                }
                // The darkness sent with ~SD is MediaDarkness, which replaces the value the switch
                // above picked by media type.
                print_Contrast = printerSetup.MediaDarkness;

                StringBuilder strToGenerateZPLData = new StringBuilder();
                // ~SD sets darkness and goes before ^XA, which opens the label format.
                strToGenerateZPLData.Append("~SD").Append(print_Contrast);
                strToGenerateZPLData.Append("^XA");
                // Brother2Inch: ^LL is the bitmap height, and ^PW is the bitmap width times the
                // amplification times 1.064, rounded. For example, width 400 with amplification 1
                // gives 425.6, sent as 426.
                if (printerSetup.PrinterId == (int)PrinterSizeId.Brother2Inch)
                {
                    strToGenerateZPLData.Append("^LL").Append(bmp_h);
                    strToGenerateZPLData.Append("^PW").Append((int)Math.Round(bmp_w * bl.psd.Amplification * 1.064));
                    strToGenerateZPLData.Append("^LH").Append(offSet).Append(",").Append(0);
                    strToGenerateZPLData.Append("^LT").Append(vOffset);
                }
                else if (printerSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)
                {
                    // Brother4Inch: length and width are dots per inch times inches. ^LT moves the
                    // label up 10 dots for heights up to 2 inches and down 13 above that.
                    strToGenerateZPLData.Append("^LL").Append(bl.numberofDotsPerInchFor300DPIPrinter * bl.LabelHeightInInch);
                    strToGenerateZPLData.Append("^PW").Append(bl.numberofDotsPerInchFor300DPIPrinter * bl.LabelWidthInInch);
                    if (bl.LabelHeightInInch <= 2)
                        strToGenerateZPLData.Append("^LT").Append(-10);
                    else
                        strToGenerateZPLData.Append("^LT").Append(13);

                }
                else
                {
                    // Other printers only set the label home from both offsets.
                    strToGenerateZPLData.Append("^LH").Append(offSet).Append(",").Append(vOffset);
                }
                // ^CI28 selects UTF-8 encoding for field data.
                strToGenerateZPLData.Append("^CI28");
                // Nutritional templates get a border box (^GB) that is 10 dots narrower and 20
                // dots shorter than the label. It is 3 dots thick from 11,5 on the 4-inch id and 2
                // dots thick from 7,3 on others.
                if (labelTemplate.IsNutritional)
                {
                    if (printerSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)
                    {
                        strToGenerateZPLData.Append("^FO").Append(11).Append(',').Append(5).Append(" ^GB").Append((bl.numberofDotsPerInchFor300DPIPrinter * bl.LabelWidthInInch) - 10).Append(',').Append((bl.numberofDotsPerInchFor300DPIPrinter * bl.LabelHeightInInch) - 20).Append(",3 ")
                           .Append(" ^FS ");
                    }
                    else
                    {
                        strToGenerateZPLData.Append("^FO").Append(7).Append(',').Append(3).Append(" ^GB").Append(bmp_w - 10).Append(',').Append(bmp_h - 20).Append(",2 ")
                           .Append(" ^FS ");
                    }
                }
                // bl.PrintCopy is appended as is.
                strToGenerateZPLData.Append(bl.PrintCopy);

                foreach (SharedClasses.Model.LabelElement labelElement in labelElements)
                {
                    if (labelElement.FieldName == "DOWGraphic")
                    {
                        bHasDowGraphic = true;
                    }
                }
                // For rotations 90 and 270 the X and Y positions are swapped. ^XGR recalls DOW.GRF
                // at 1:1 scale.
                if (bHasDowGraphic)
                {
                    if (labelType.LabelRotation == 90 || labelType.LabelRotation == 270)
                    {
                        var temp = bl.DowPosY_zpl;
                        strToGenerateZPLData.Append("^FO").Append(temp).Append(',').Append(bl.DowPosX_zpl).Append("^XGR:DOW.GRF,1,1^FS");
                    }
                    else
                    {
                        strToGenerateZPLData.Append("^FO").Append(bl.DowPosX_zpl).Append(',').Append(bl.DowPosY_zpl).Append(" ^XGR:DOW.GRF,1,1^FS");
                    }
                }
                // Labels taller than 203 on PrinterType.Brother, except label type 6, get one
                // extra field 10 dots from the left. It sits at label height in dots minus 43 on
                // the 4-inch id, or at bitmap height minus 34 on others.
                if (printerSetup.PrinterType.Equals(PrinterType.Brother) && labelType.LabelHeight > 203 && labelType.LabelTypeId != 6)
                {
                    if (printerSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)
                    {
                        int xOffset = (bl.LabelHeightInInch * bl.numberofDotsPerInchFor300DPIPrinter) - 43;
                        strToGenerateZPLData.Append("^FO10," + xOffset + "^FH\\^FD" + "\\09" + "^FS"); //***Text***/            


                    }
                    else
                    {
                        int xOffset = bmp_h - 34;
                        strToGenerateZPLData.Append("^FO10,"+xOffset+"^FH\\^FD" + "\\09" + "^FS"); //***Text***/                      
                    }
                }
                // ^PQ sets the copy count, ^FWN sets field orientation to normal, and ^XZ closes
                // the format.
                strToGenerateZPLData.Append("^PQ").Append(numOfCopies);
                strToGenerateZPLData.Append("^FWN");
                strToGenerateZPLData.Append("^XZ");
                return strToGenerateZPLData.ToString();
            }
            catch (Exception ex) { }
            return string.Empty;
        }
    }
}
