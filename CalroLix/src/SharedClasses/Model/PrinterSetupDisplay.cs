/*
 * Adds display descriptions and an Amplification value to PrinterSetup, matching fields found on
 * Printers and MediaTypes.
 */
namespace SharedClasses.Model
{
    public class PrinterSetupDisplay : PrinterSetup
    {
        public string PrinterDesc { get; set; }

        public string MediaType { get; set; }

        public string LabelTypeDesc { get; set; }

        public string LabelTemplateDesc { get; set; }

        public double Amplification { get; set; }
    }
}
