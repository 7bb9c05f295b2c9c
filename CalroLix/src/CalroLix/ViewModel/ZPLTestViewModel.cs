/*
 * Builds a ZPL label test and sends it over Bluetooth to the active printer setup. The TestPrint
 * command calls PrintTest, which starts Print without awaiting it. Print reads the active setup
 * and its cross-reference offset, converts an embedded bitmap into ZPL text, and assembles a label
 * string. It then sends that string through the IBluetoothCall dependency service. An IOException
 * from any step inside Print's try block is shown as an alert on the UI thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using SharedClasses.CustomControls;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using SkiaSharp;
using Xamarin.Forms;

namespace CalroLix.ViewModel
{
    public class ZPLTestViewModel : BaseViewModel
    {
        private string _ZPLText;

        /// <summary>
        /// Gets or sets the selected printer setup.
        /// </summary>
        /// <value>
        /// The selected printer setup.
        /// </value>
        private PrinterSetup selectedPrinterSetup { get; set; }
        /// <summary>
        /// Gets or sets the selected printer setup.
        /// </summary>
        /// <value>
        /// The selected printer setup.
        /// </value>
        public PrinterSetup SelectedPrinterSetup
        {
            // The setter stores the value directly and raises no change notification, so a bound
            // view does not update when Print assigns a new setup.
            get => selectedPrinterSetup;
            set
            {
                selectedPrinterSetup = value;
            }
        }
        
        public string ZPLText { get; set; }

        public ICommand TestPrint { get; set; }

        public ZPLTestViewModel()
        {
            // The command wraps the synchronous PrintTest, so executing it returns as soon as
            // Print reaches its first await.
            TestPrint = new Command(PrintTest);
        }

        public override void Init()
        {

        }

        private void PrintTest()
        {
            // Returns without printing when CanNavigate reports false.
            if (!CanNavigate()) return;
            // Print is started but not awaited; wrapping it in Task.FromResult only builds a
            // completed task around the awaitable and does not wait for Print to finish.
            Task.FromResult(Print().ConfigureAwait(false));
        }

        /// <summary>
        /// To Prepare the Data packet for Printing
        /// </summary>
        /// <returns></returns>
        private async Task Print()
        {
            try
            {
                // The cross-reference lookup below uses this setup, and so does the final Print
                // call, so both act on whichever printer is active at the moment of the call.
                this.SelectedPrinterSetup = await PrinterSetupDataSource.GetActivePrinterSetupAsync();//get the current active Printer

                //get the current printer X-REF from the data source by passing the SelectedPrinterSetup info

                //Note: This is a Theoretical Printable Offset
                int ThoeriticalPrintOffset = PrinterXREFDataSource.GetPrinterXREF(this.SelectedPrinterSetup).OffSet + 10;


                // Hex compression is off, so the converted image stays as plain hex text in the
                // output string.
                var converter = new ZPLConverter
                {//Setup the Converter--Programattically since we're not using the UI
                    CompressHex = false,
                    BlacknessLimitPercentage = 50
                };

                // The same density feeds both the ~SD darkness command and the ^MD media darkness
                // command in the first label string. For example, with 5 they become ~SD5 and
                // ^MD5.
                int ConverterDensity = 5;
                SKBitmap bitmap;

                //Left in for testing to leverage the known-good .BMP
                string bmPname = "CalroLix.Images.bratero_bw.bmp";
                // The resource name has to match an embedded resource in this assembly. The using
                // block disposes the stream once SKBitmap.Decode has read the image from it.
                using (Stream stream = GetType().GetTypeInfo().Assembly
                    .GetManifestResourceStream(bmPname))
                {
                    bitmap = SKBitmap.Decode(stream);
                }

                // The converted image text goes in front of ^XA in the first label string, so the
                // printer receives the image before the label format.
                string converted = converter.ConvertfromImg(bitmap);
                // These values become the width and height of the ^GB box. With 190 and 190 the
                // command reads ^GB190,190,2,B,2, which draws a 190 by 190 dot box with a border
                // two dots thick.
                int width = 190;//is the raw CORE printable WIDTH
                int height = 190; //is the raw CORE printable Height

                // The accented characters check encoding. The label selects ^CI28, the UTF-8
                // character set in ZPL, before the field that prints this text.
                string xx = "Tést ę Prïnt õ";//Test String
                string darknessCommand = "~SD" + ConverterDensity.ToString();
                var s = new SpecialCharacters();
                // ^LH sets the label home from the cross-reference offset plus 10. For example, an
                // OffSet of 20 gives ^LH30,10. The fields then print the test text, a ^B8 barcode
                // of 1234567, a ^BQ QR code and a stored graphic recalled with ^XG, and ^PQ1
                // prints a single copy before ^XZ ends the format.
                string PrintString = darknessCommand + converted + "^XA  ^MD" + ConverterDensity.ToString() + "^LH" + ThoeriticalPrintOffset.ToString() +
                ",10^LL200^GB" + width.ToString() + "," + height.ToString() + ",2,B,2^FS^FO10,10^FB0,10,,^CI28^CF0,30^FH^FD" +
                 xx + "\\&^FS^FO10,40^BY2^B8N,30,Y,N^FD" + "1234567\\&" + "^FS^FO110,130,0^BQN,2,2^FDQA,http://labels.example/flex/^FS" +
                 "^FO25,90^XGR:DOW.GRF,1,1^FS^PQ1^XZ ";

                //nutrition  print
                PrintString = "~SD8^XA ^MD8^LH215,10^CI28 " +
        "^FO10,550^GB380,380,7^FS " +
        "^FWN^FO200,840,0^FB80,1,3,R ^A0,24,24 ^FH^FD[DietaryFiber]g\\&^FS " +
        "^FWN ^FO290,840,0^FB90,1,3,R ^A0,24,24 ^FH^FD[DietaryFiberP]%\\&^FS " +
        "^FWN ^FO291,840,0^FB90,1,3,R ^A0,24,24 ^FH^FD[DietaryFiberP]%\\&^FS " +
        "^FO10,865^GB380,380,1^FS " +
        "^FWN ^FO40,870,0^FB150,1,3,L ^A0,24,24 ^FH^FDTotal Sugars\\&^FS " +
        "^FWN ^FO200,870,0^FB80,1,3,R ^A0,24,24 ^FH^FD[TotalSugars]g\\&^FS " +
        "^FO70,895^GB320,320,1^FS " +
        "^FWN ^FO10,930,0^FB180,1,3,L ^A0,24,24 ^FH^FDProtein\\&^FS " +
        "^FWN ^FO11,930,0^FB180,1,3,L ^A0,24,24 ^FH^FDProtein\\&^FS " +
        "^FWN ^FO200,930,0^FB80,1,3,R ^A0,24,24 ^FH^FD[Protein]g\\&^FS " +
        "^FO10,955^GB380,380,7^FS " +
        "^FWN ^FO10,970,0^FB180,1,3,L ^A0,24,24 ^FH^FDVitamin A [VitaminA]mg\\&^FS " +
        "^FWN ^FO290,970,0^FB90,1,3,R ^A0,24,24 ^FH^FD[VitaminAP]%\\&^FS " +
        "^FWN ^FO10,1030,0^FB180,1,3,L ^A0,24,24 ^FH^FDCalcium [Calcium]mg\\&^FS " +
        "^FWN ^FO290,1030,0^FB90,1,3,R ^A0,24,24 ^FH^FD[CalciumP]%\\&^FS " +
        "^FWN ^FO10,1060,0^FB180,1,3,L ^A0,24,24 ^FH^FDIron [Iron]mg\\&^FS " +
        "^FO10,835^GB380,380,1^FS " +
        "^FWN ^FO290,1060,0^FB90,1,3,R ^A0,24,24 ^FH^FD[IronP]%\\&^FS " +
        "^FWN ^FO15,1100,0^FB370,4,3,L ^A0,20,20 ^FH^FD*The % Daily Value (DV) tells you how much a nutrient in a serving of food contributes to a daily diet. 2,000 calories a day is used for general nutrition advice.\\&^FS " +
        "^FWN ^FO10,720,0^FB10,1,3,L ^A0,16,16 ^FH^FD*\\&^FS " +
        "^FWN ^FO290,780,0^FB90,1,3,R ^A0,24,24 ^FH^FD[SodiumP]%\\&^FS " +
        "^FWN ^FO291,780,0^FB90,1,3,R ^A0,24,24 ^FH^FD[SodiumP]%\\&^FS " +
        "^FWN ^FO70,900,0^FB310,1,3,L ^A0,24,24 ^FH^FDIncludes [IncludesAddedSugars]g Added Sugars\\&^FS " +
        "^FWN ^FO290,900,0^FB90,1,3,R ^A0,24,24 ^FH^FD[IncludesAddedSugarsP]%\\&^FS " +
        "^FO10,925^GB380,380,1^FS " +
        "^FWN ^FO10,1000,0^FB180,1,3,L ^A0,24,24 ^FH^FDVitamin C [VitaminC]mg\\&^FS " +
        "^FWN ^FO290,1000,0^FB90,1,3,R ^A0,24,24 ^FH^FD[VitaminCP]%\\&^FS " +
        "^FWN ^FO15,80,0^FB370,2,3,C ^A0,44,44 ^FH^FD[RetailProductName]\\&^FS " +
        "^FWN ^FO10,1000,0^FH^FD\\&^FS " +
        "^FWN ^FO10,1030,0 ^FH^FD\\&^FS " +
        "^FWN ^FO10,1060,0 ^FH^FD\\&^FS " +
        "^FWN^FO10,10,0^FB386,2,3,C ^A0,32,32 ^FH^FDSAMPLE MEDICAL CENTER-CAFETERIA\\&^FS " +
        "^FWN ^FO10,220,0^FB386,1,3,C ^A0,28,28 ^FH^FDSell By Mon 2/15\\&^FS " +
        "^FO10,1090^GB380,380,3^FS " +
        "^FWN ^FO40,840,0^FB150,1,3,L ^A0,24,24 ^FH^FDDietaryFiber\\&^FS " +
        "^FWN ^FO290,810,0^FB90,1,3,R ^A0,24,24 ^FH^FD[TotalCarbohydrateP]%\\&^FS " +
        "^FWN ^FO291,810,0^FB90,1,3,R ^A0,24,24 ^FH^FD[TotalCarbohydrateP]%\\&^FS " +
        "^FWN ^FO200,810,0^FB80,1,3,R ^A0,24,24 ^FH^FD[TotalCarbohydrate]g\\&^FS " +
        "^FO10,620^GB380,380,3^FS " +
        "^FWN ^FO10,440,0^FB386,1,3,L ^A0,56,56 ^FH^FDNutrition Facts\\&^FS " +
        "^FWN  ^FO11,440,0^FB386,1,3,L ^A0,56,56 ^FH^FDNutrition Facts\\&^FS " +
        "^FWN ^FO10,495,0^FB0,1,3,L ^A0,24,24 ^FH^FD[ServingsPerContainer]\\&^FS " +
        "^FWN ^FO10,495,0^FB300,1,3,L ^A0,24,24 ^FH^FD[ServingsPerContainer] servings per container\\&^FS " +
        "^FWN^FO10,525,0^FB160,1,3,L ^A0,24,24 ^FH^FDServing size\\&^FS " +
        "^FWN ^FO11,525,0^FB160,1,3,L ^A0,24,24 ^FH^FDServing size\\&^FS " +
        "^FWN ^FO200,525,0^FB190,1,3,R ^A0,24,24 ^FH^FD[ServingSize]\\&^FS " +
        "^FWN ^FO201,525,0^FB190,1,3,R ^A0,24,24 ^FH^FD[ServingSize]\\&^FS " +
        "^FWN ^FO10,565,0^FB180,1,3,L ^A0,18,18 ^FH^FDAmount per serving\\&^FS " +
        "^FWN ^FO11,565,0^FB180,1,3,L ^A0,18,18 ^FH^FDAmount per serving\\&^FS " +
        "^FWN ^FO10,585,0^FB180,1,3,L ^A0,38,38 ^FH^FDCalories\\&^FS " +
        "^FWN ^FO11,585,0^FB180,1,3,L ^A0,38,38 ^FH^FDCalories\\&^FS " +
        "^FWN ^FO270,575,0^FB120,1,3,R ^A0,56,56 ^FH^FD[Calories]\\&^FS " +
        "^FWN ^FO271,575,0^FB120,1,3,R ^A0,56,56 ^FH^FD[Calories]\\&^FS " +
        "FWN ^FO10,630,0^FB380,1,3,R ^A0,22,22 ^FH^FD% Daily Value*\\&^FS " +
        "^FWN ^FO11,630,0^FB380,1,3,R ^A0,22,22 ^FH^FD% Daily Value*\\&^FS " +
        "^FWN ^FO10,660,0^FB180,1,3,L ^A0,24,24 ^FH^FDTotal Fat\\&^FS " +
        "^FWN ^FO11,660,0^FB180,1,3,L ^A0,24,24 ^FH^FDTotal Fat\\&^FS " +
        "^FO10,490^GB380,380,1^FS " +
        "^FWN ^FO200,660,0^FB80,1,3,R ^A0,24,24 ^FH^FD[TotalFat]g\\&^FS " +
        "^FWN ^FO290,660,0^FB90,1,3,R ^A0,24,24 ^FH^FD[TotalFatP]%\\&^FS " +
        "^FWN ^FO291,660,0^FB90,1,3,R ^A0,24,24 ^FH^FD[TotalFatP]%\\&^FS " +
        "^FO10,655^GB380,380,1^FS " +
        "^FWN ^FO40,690,0^FB150,1,3,L ^A0,24,24 ^FH^FDSaturated Fat\\&^FS " +
        "^FWN ^FO40,720,0^FB150,1,3,L ^A0,24,24 ^FH^FDTrans Fat\\&^FS " +
        "^FO10,805^GB380,380,1^FS " +
        "^FWN ^FO10,810,0^FB180,1,3,L ^A0,24,24 ^FH^FDTotal Carbohydrate\\&^FS " +
        "^FWN ^FO11,810,0^FB180,1,3,L ^A0,24,24 ^FH^FDTotal Carbohydrate\\&^FS " +
        "^FWN ^FO200,780,0^FB80,1,3,R ^A0,24,24 ^FH^FD[Sodium]g\\&^FS " +
        "^FWN ^FO10,780,0^FB180,1,3,L ^A0,24,24 ^FH^FDSodium\\&^FS " +
        "^FWN ^FO11,780,0^FB180,1,3,L ^A0,24,24 ^FH^FDSodium\\&^FS " +
        "^FO10,775^GB380,380,1^FS " +
        "^FWN ^FO290,750,0^FB90,1,3,R ^A0,24,24 ^FH^FD[CholesterolP]%\\&^FS " +
        "^FWN ^FO291,750,0^FB90,1,3,R ^A0,24,24 ^FH^FD[CholesterolP]%\\&^FS " +
        "^FWN ^FO110,370,0^BY3^BUN,28 ^FH^FD[UPCCode]\\&^FS " +
        "^FO10,745^GB380,380,1^FS " +
        "^FO10,685^GB380,380,1^FS " +
        "^FWN ^FO200,750,0^FB80,1,3,R ^A0,24,24 ^FH^FD[Cholesterol]g\\&^FS " +
        "^FWN ^FO10,750,0^FB180,1,3,L ^A0,24,24 ^FH^FDCholesterol\\&^FS " +
        "^FWN ^FO11,750,0^FB180,1,3,L ^A0,24,24 ^FH^FDCholesterol\\&^FS " +
        "^FWN ^FO200,720,0^FB80,1,3,R ^A0,24,24 ^FH^FD[TransFat]g\\&^FS " +
        "^FWN ^FO290,690,0^FB90,1,3,R ^A0,24,24 ^FH^FD[SaturatedFatP]%\\&^FS " +
        "^FWN ^FO291,690,0^FB90,1,3,R ^A0,24,24 ^FH^FD[SaturatedFatP]%\\&^FS " +
        "^FWN ^FO200,690,0^FB80,1,3,R ^A0,24,24 ^FH^FD[SaturatedFat]g\\&^FS " +
        "^FO10,715^GB380,380,1^FS " +
        "^FWN ^FO10,290,0^FB386,1,3,C ^A0,38,38 ^FH^FDPrice: $[RetailPrice]\\&^FS " +
        "^PQ1^FWN" + "^XZ";

                // At this point PrintString holds the nutrition layout assigned last, which sets
                // darkness 8 directly. Nothing in this method fills in the bracketed names, so
                // they reach the printer as literal text.
                await DependencyService.Get<IBluetoothCall>().Print(PrintString, this.SelectedPrinterSetup, false).ConfigureAwait(false);
            }
            catch (IOException e)
            {
                // The print may finish off the UI thread, so the alert is shown on it.
                await Device.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.DisplayAlert("Alert", string.Format(CultureInfo.CurrentCulture, "Unable to Print - " + e.Message), "OK").ConfigureAwait(false));
            }
        }
    }
}
