/*
 * A key/value store over the UserInfo table. The synchronous methods open a connection per call,
 * and the async ones go through the shared DBManager. Reads give null when the table or key is
 * missing or an error occurs. Writes update the first row with a matching key or insert a new one,
 * stamp Modified with local time and return the row count, or 0 on failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.DataSources;

namespace CalroLix.DataSources
{
	public class UserInfoDataSource
    {
		/// <summary>
		/// An empty or null stored value falls back to "Primary Description".
		/// </summary>
		public string GetDescription(SQLiteConnection db)
		{
			var desc = GetUserInfo("Description");// users description
            var userDescription = desc.Value;
			if(string.IsNullOrEmpty(desc.Value))
                userDescription = "Primary Description";
            return userDescription;
		}

		public static UserInfo GetUserInfo(string key)
		{
            try
            {
                
                using (var conn = new SQLiteConnection(DBConnections.DbPath, true))
                {
                    if (conn.GetTableInfo("UserInfo").Any())
                    {
                        // With duplicate keys, only the first matching row is returned. A missing
                        // table returns null rather than throwing.
                        return conn.Table<UserInfo>().FirstOrDefault(ui => ui.Key == key);
                    }

                }

            }
            catch (Exception)
            {
            }
			return null;
		}
		/// <summary>
		/// Errors are reported through TrackEvent and turned into null, the same result as a
		/// missing key.
		/// </summary>
		public static async Task<UserInfo> GetUserInfoAsync(string key)
		{
            try
            {
                return await DBManager.Instance.FindAsyncWithQuery<UserInfo>("select * from UserInfo where key=?", key);
            }
			catch (Exception e)
			{
				TrackEvent.TrackThisError(e, "GetUserInfoAsync");
			}
            return null;
		}
        /// <summary>
        /// Only the synchronous UpdateUserInfo takes this lock. Holding it makes concurrent callers
        /// in this process check for an existing key one at a time.
        /// </summary>
        private static readonly object lockUpdateUsrObj = new object();
        public static int UpdateUserInfo(UserInfo userInfo)
        {

			try
			{
                lock (lockUpdateUsrObj)
                {
                    using (var conn = new SQLiteConnection(DBConnections.DbPath, true))
                    {
                        if (conn.GetTableInfo("UserInfo").Any())
                        {
                            var ui = conn.Table<UserInfo>().FirstOrDefault(s => s.Key == userInfo.Key);
                            if (ui != null)
                            {
                                ui.Modified = DateTime.Now;
                                // Only Value and Modified change on an existing row, and a null
                                // Value is stored as "".
                                ui.Value = userInfo?.Value ?? "";
                                return conn.Update(ui);
                            }

                            userInfo.Modified = DateTime.Now;
                            // Reached only when no row has this key. If the UserInfo table doesn't
                            // exist, nothing is written and 0 is returned.
                            return conn.Insert(userInfo);

                        }

                    }

                }
            }
			catch (Exception)
			{
            }
			return 0;
        }
        /// <summary>
        /// Same update-or-insert as UpdateUserInfo, but through DBManager and without the lock. Any
        /// exception, including a null userInfo, yields 0.
        /// </summary>
        public static async Task<int> UpdateUserInfoAsync(UserInfo userInfo)
        {
            try
            {
                var query = "select * from UserInfo where key=?";
                var response = await DBManager.Instance.FindAsyncWithQuery<UserInfo>(query, userInfo.Key);
                if (response != null)
                {
                    response.Modified = DateTime.Now;
                    response.Value = userInfo?.Value ?? "";
                    return await DBManager.Instance.UpdateAsync<UserInfo>(response);
                }
       

                userInfo.Modified = DateTime.Now;
                return await DBManager.Instance.SaveAsync<UserInfo>(userInfo);
            }
            catch (Exception)
            {
            }
			return 0;
		}
	}
}
