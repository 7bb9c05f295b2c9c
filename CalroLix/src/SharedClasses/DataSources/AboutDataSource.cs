/*
 * Reads data for an about or status view from the local SQLite store through the shared DBManager
 * singleton: release notes newest first, the latest uploaded label-history row, the count of rows
 * still waiting to upload, and one account location by code. It mixes synchronous and asynchronous
 * DBManager calls. The query builder is a field that each location lookup reuses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SharedClasses.Model;

namespace SharedClasses.DataSources
{
    public class AboutDataSource
    {
        private readonly DBManager dBManager;
        private readonly StringBuilder query;

        public AboutDataSource()
        {
            dBManager = DBManager.Instance;
            query = new StringBuilder();
        }
        public List<ReleaseNote> GetReleaseNotes()
        {
            List<ReleaseNote> releaseNotes = new List<ReleaseNote>();
            List<ReleaseNotes> RNotes = dBManager.GetAllTableData<ReleaseNotes>();

            // Sorting on year, month and day ignores the time of day, so notes from the same day
            // keep their stored order because LINQ ordering is stable.
            var rel = RNotes?.OrderByDescending(r => r.CreatedDate.Year).ThenByDescending(r => r.CreatedDate.Month).ThenByDescending(r => r.CreatedDate.Day);
            if (rel == null) return null;

            foreach (var item in rel)
            {
                releaseNotes.Add(new ReleaseNote { CreateDate = $"{item.CreatedDate.ToString(CultureInfo.InvariantCulture)}", NoteDescription = item.NoteDescription, ReleaseNoteID = item.ReleaseNoteId, VersionNumber = item.VersionNumber });
            }
            return releaseNotes;
        }

        public async Task<List<LabelHistory>> GetSyncDetails()
        {
            return await dBManager.GetDataByQueryAsync<LabelHistory>("select * from labelhistory  where UploadDate != 0 or uploaddate is null order by UploadDate desc limit 1");
        }

        internal AccountLocation GetLocationDetailsByID(string l)
        {
            query.Clear();
            _ = query.Append("select * from AccountLocation where LocationCode ='");
            // Doubling each single quote keeps the code inside the quoted literal; a null code
            // appends nothing, giving LocationCode = ''.
            _ = query.Append(l?.Replace("'", "''"));
            _ = query.Append("'");

            List<AccountLocation> accounts = dBManager.GetDataByQuery<AccountLocation>(query.ToString());
            if (accounts == null)
                return null;

            return accounts.FirstOrDefault();
        }

        internal async Task<int> GetSyncCount()
        {
            return await dBManager.ExecuteScalarAsync("select count(*) from LabelHistory where UploadDate = 0 or uploaddate is  null");
        }
    }
}
