/*
 * Reads label templates from SQLite and can attach each template's label elements. Template rows
 * come from a direct connection, while child elements are read through the shared DBManager. Every
 * method catches exceptions and returns null. GetDefaultLabelTemplateId is the first template's
 * id, or 0 when there is none or the read fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using SQLite;
using SharedClasses.Model;
using SharedClasses.DataSources;

namespace CalroLix.DataSources
{
    public class LabelTemplateDataSource
    {
        readonly DBManager _dBManager = DBManager.Instance;
        /// <summary>
        /// One builder per instance, reused for every element query and cleared before and after
        /// each use.
        /// </summary>
        readonly StringBuilder strQuery = new StringBuilder();
        public static int GetDefaultLabelTemplateId => GetAllLabelTemplateStatic()?.FirstOrDefault()?.LabelTemplateId ?? 0;
        public List<LabelTemplate> GetAllLabelTemplates(bool executeChild = false)
        {
            try
            {
                using (var connection = new SQLiteConnection(DBConnections.DbPath))
                {
                    var labelTemplates = connection.Table<LabelTemplate>().ToList();

                    // With executeChild, each template costs one more query. For example, template
                    // 3 runs 'select * from LabelElement where LabelTemplateID =3', and its
                    // LabelElements is replaced with the results.
                    if (executeChild && labelTemplates != null && labelTemplates.Any())
                    {
                        labelTemplates.ForEach(lt =>
                        {
                            strQuery.Clear();
                            strQuery.Append("select * from LabelElement where LabelTemplateID =");
                            strQuery.Append(lt.LabelTemplateId);
                            lt.LabelElements = new ObservableCollection<LabelElement>(
                                _dBManager.GetDataByQuery<LabelElement>(strQuery.ToString()));
                        });
                        strQuery.Clear();
                    }
                    return labelTemplates;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static List<SharedClasses.Model.LabelTemplate> GetAllLabelTemplateStatic()
        {
            try
            {
                using (var connection = new SQLiteConnection(DBConnections.DbPath))
                {
                    return connection.Table<SharedClasses.Model.LabelTemplate>().ToList();
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
        public static LabelTemplate GetLabelTemplate(int labelTemplateID)
        {
            try
            {
                using (var dbconnection = new SQLiteConnection(DBConnections.DbPath))
                {
                    // Returns null when no template has that id or the read fails.
                    return dbconnection.Table<LabelTemplate>().FirstOrDefault(lt => lt.LabelTemplateId == labelTemplateID);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
