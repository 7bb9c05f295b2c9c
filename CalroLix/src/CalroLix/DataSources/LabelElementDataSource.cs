/*
 * Fetches the LabelElement rows of one label template: either all of them, or only those whose
 * equation mentions a prompt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SQLite;
using SharedClasses;
using SharedClasses.Model;

namespace CalroLix.DataSources
{
    public class LabelElementDataSource
    {
        public static List<LabelElement> GetLabelElements(int labelTemplateId)
        {
            using (var connection = new SQLiteConnection(DBConnections.DbPath))
            {
                return connection.Table<LabelElement>().Where(le => le.LabelTemplateId == labelTemplateId).ToList();
            }
        }
        public static List<LabelElement> DynamicPromptData(int id)
        {
            using (var connection = new SQLiteConnection(DBConnections.DbPath))
            {
                try
                {
                    // The template filter runs in SQL and the 'Prompt' test runs in memory,
                    // ignoring case. Any failure, including an element whose Equation is null,
                    // returns null.
                    return connection.Table<LabelElement>().Where(le => le.LabelTemplateId == id).ToList().Where(le => le.Equation.ToString(CultureInfo.InvariantCulture).Contains("Prompt", StringComparison.InvariantCultureIgnoreCase)).ToList();
                }
                catch (Exception)
                {

                }
                return null;
            }
        }
    }
}
