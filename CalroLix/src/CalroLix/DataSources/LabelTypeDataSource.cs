/*
 * Loads label types and sizes them for a printer. The numbers in the chosen type's SizeDescription
 * become the width and height in dots and a fallback rotation. The row is chosen by an explicit
 * id, then by the printer setup's id, then as the first row. Rotation comes from the first element
 * of the active printer setup's template when that rotation is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SQLite;
using SharedClasses;
using SharedClasses.Model;
using SharedClasses.UIModel;
using SharedClasses.Utilities;

namespace CalroLix.DataSources
{
    internal class LabelTypeDataSource
    {
        /// <summary>
        /// Throws when the table is empty, because FirstOrDefault then yields null.
        /// </summary>
        public static int GetDefaultLabelTypeID => getAllLabelType().FirstOrDefault().LabelTypeId;
        public static List<LabelType> getAllLabelType()
        {
            try
            {
                using (var connection = new SQLiteConnection(DBConnections.DbPath))
                {
                    return connection.Table<LabelType>().ToList();
                }
            }
            catch (Exception ex)
            {
                // Any error is rethrown as CustomException carrying only the original message.
                throw new CustomException(ex.Message);
            }
        }
        public static LabelType GetLabelType(PrinterSetup ps, int labelTypeId)
        {
            // GetPrinterDpi's result is truncated to a whole number before it scales the label
            // size.
            var dpi = (int)ps.GetPrinterDpi();
            using (var connection = new SQLiteConnection(DBConnections.DbPath))
            {
                LabelType labelType;

                if (labelTypeId > 0)
                {
                    labelType = connection
                     .Table<LabelType>().FirstOrDefault(lt => lt.LabelTypeId == labelTypeId);
                }
                else if (ps.LabelTypeId != 0)
                {
                    labelType = connection.Table<LabelType>().FirstOrDefault(lt => lt.LabelTypeId == ps.LabelTypeId);
                }
                else
                {
                    labelType = connection.Table<LabelType>().FirstOrDefault();
                }
                // An id with no row, e.g. a deleted label type, also falls back to the first row.
                labelType = labelType ?? connection.Table<LabelType>().FirstOrDefault();

                var size = labelType.SizeDescription;
                // Matches unsigned numbers with optional decimals. For example, '2.25 x 1.5 x 90'
                // at 203 dpi gives width 456.75, height 304.5 and rotation 90. Width and height
                // need two numbers; a third is read only when no element rotation applies.
                const string pattern = @"(\d*\.)?\d+";
                Regex.Match(size, pattern);
                var result = Regex.Matches(size, pattern);
                labelType.LabelWidth = dpi * Convert.ToDouble(result[0].Value, CultureInfo.InvariantCulture);
                labelType.LabelHeight = dpi * Convert.ToDouble(result[1].Value, CultureInfo.InvariantCulture);

                // Rotation comes from the active printer setup's template, which need not be the
                // ps passed in; only the first element found is checked.
                var printerSetup = PrinterSetupDataSource.GetActivePrinterSetup();
                var labelelements = LabelElementDataSource.GetLabelElements(printerSetup.LabelTemplateId);
                var labelelement = labelelements.FirstOrDefault();

                // A rotation of 0 counts as unset and falls back to the third number in
                // SizeDescription.
                if (labelelement != null && labelelement.Rotation != 0.0m)
                    labelType.LabelRotation = (double)labelelement?.Rotation;
                else
                    labelType.LabelRotation = Convert.ToDouble(result[2].Value, CultureInfo.InvariantCulture);

                return labelType;
            }
        }
    }
}
