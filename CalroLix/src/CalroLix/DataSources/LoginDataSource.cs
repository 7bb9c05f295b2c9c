/*
 * Turns REST login results into UserLogin rows stored locally and answers questions about stored
 * logins and offline mode. ExecuteLogin builds a UserLogin from the service's User, and
 * LoginConfig or LoginConfigAsync then update or insert it, matched by username. Offline validity
 * depends on a LocationCode preference, the first AccountLocation's AllowedOfflineDays, and two
 * UserInfo keys, OfflineMode and OfflineTimeStamp.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using SQLite;
using SharedClasses;
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using SharedClasses.Model;
using Xamarin.Forms;

namespace CalroLix.DataSources
{
	public class LoginDataSource
    {
        /// <summary>
        /// Returns null when no ILoginRestService is registered, when the service returns no user,
        /// or when any exception occurs. Exceptions are only written to the console.
        /// </summary>
        public async Task<UserLogin> ExecuteLogin(AuthUser authUser)
        {
            try
            {
                ILoginRestService loginService = IocServiceProvider.ServiceProvider.GetService<ILoginRestService>();

                if (loginService != null)
                {
                    User user = await loginService.ExecuteLogin(authUser);
                    UserLogin login = null;
                    if (user != null)
                    {
                        // With a location-code-only login, the stored username becomes the user's
                        // full name instead of the name that was typed.
                        login = new UserLogin
                        {
                            AccessToken = user.Token,
                            Username = authUser.LoginWithLocationCodeOnlyIsValid ? user.FullName : authUser.Username,
                            EndUserLoginId = user.EndUserLoginID,
                            AccountDescription = user.AccountDescription,
                            FullName = user.FullName,
                            LocationCode = user.LocationCode
                        };
                    }
                    return login;
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
           
            return null;
        }
		
		/// <summary>
		/// Delegates to AddUpdateRecord, which closes the connection itself. Returns "update" or
		/// "insert", or "" when login is null or SQLite throws.
		/// </summary>
		public string LoginConfig(UserLogin login)
		{			
			SQLiteConnection db = null;
			string queryType = string.Empty;
			try
			{
                db = new SQLiteConnection(DBConnections.DbPath, true);
				queryType = AddUpdateRecord(login, db);

			}
            catch (SQLiteException)
            {
			}
			finally
			{
				db?.Close();
           
			}
			if (queryType.Length > 0)
			{
				return queryType;
			}

            return "";
		}
		/// <summary>
		/// Login the config async.
		/// </summary>
		/// <returns>The config async.</returns>
		/// <param name="login">Login.</param>
		public async Task<string> LoginConfigAsync(UserLogin login)
		{			
			SQLiteAsyncConnection db = null;
			try
			{
				db = new SQLiteAsyncConnection(DBConnections.DbPath, true);
				if(login != null)
				{
					// Looks up an existing row by the given username so the login is updated in
					// place instead of being added again.
					var foundLogin = await db.FindWithQueryAsync<UserLogin>("select * from UserLogin where username = ?", login.Username);
					if (foundLogin != null)
					{
						// Only the access token, username, login id and account description come
						// from the new login. FullName, HostEnvironment and Issued keep their
						// stored values.
						foundLogin.AccessToken = login.AccessToken;
						foundLogin.Username = login.Username;
						foundLogin.EndUserLoginId = login.EndUserLoginId;
						foundLogin.AccountDescription = login.AccountDescription;
						foundLogin.FullName = foundLogin.FullName;
						foundLogin.HostEnvironment = foundLogin.HostEnvironment;
						foundLogin.Issued = foundLogin.Issued;
						var save = await db.UpdateAsync(foundLogin);
						// Unlike the synchronous path, a zero row count is reported as "update
						// failed" or "insert failed". string.Empty means login was null or SQLite
						// threw.
						return save > 0 ? "update" : "update failed";
					}
					else
					{
						var ins = await db.InsertAsync(login);
						return ins > 0 ? "insert" : "insert failed";
					}
		
				}

			}
			catch (SQLiteException e)
			{
				TrackEvent.TrackThisError(e, "LoginConfigAsync");
			}
			finally
			{
				await db?.CloseAsync();
			}

			return string.Empty;;
		}


		/// <summary>
		/// Updates or inserts a login by username on the caller's connection and closes that
		/// connection in finally, so the caller can't reuse it afterwards. Returns "" for a null
		/// login or connection, or on a SQLite error.
		/// </summary>
		public string AddUpdateRecord(UserLogin login, SQLiteConnection conn)
		{
			string queryType = string.Empty;
			try
			{
                if (login != null && conn != null)
                {

                    var fr = conn.Query<UserLogin>("select * from UserLogin where username = ?", login.Username).FirstOrDefault();
                    if (fr != null)
                    {
                        fr.AccessToken = login.AccessToken;
                        fr.Username = login.Username;
                        fr.EndUserLoginId = login.EndUserLoginId;
                        fr.AccountDescription = login.AccountDescription;
                        fr.FullName = fr.FullName;
                        fr.HostEnvironment = fr.HostEnvironment;
                        fr.Issued = fr.Issued;
                        conn.Update(fr);
                        queryType = "update";
                    }
                    else
                    {
                        conn.Insert(login);
                        queryType = "insert";
                    }
                }
			}
            catch (SQLiteException)
            {
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
			return queryType;

		}
		
		/// <summary>
		/// Matches the username ignoring case and returns the token of the first match.
		/// </summary>
		public string GetAccessToken(string user)
		{
            using (var conn = new SQLiteConnection(DBConnections.DbPath, true))
            {
                
                string message = 
                    conn.Table<UserLogin>().Where(r => String.Equals(r.Username, user, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().AccessToken;
                return message;
                
                
            }
			
		}

		public UserLogin GetUserLogin(string pValue)
		{
            using (var conn = new SQLiteConnection(DBConnections.DbPath, true))
            {
               
				// Upper-casing both sides makes the match case-insensitive. Returns null when no
				// row matches.
				return conn.Table<UserLogin>().Where(r => r.Username.ToUpper() == pValue.ToUpper()).FirstOrDefault();
                
            }


		}

		/// <summary>
		/// True only when a LocationCode preference is set, an AccountLocation row exists,
		/// OfflineMode is "true", and the day difference from OfflineTimeStamp doesn't exceed
		/// AllowedOfflineDays. Any exception yields false, because result becomes true only on the
		/// last step.
		/// </summary>
		public bool IsOfflineStatusValid(Switch offlineSwitch)
		{
			var result = false;

            var storedLocationCode = Xamarin.Essentials.Preferences.Get("LocationCode", "");
            if (string.IsNullOrEmpty(storedLocationCode))
            {
                return result;
            }

			try
			{
				var locationAccount = LocationDataSource.GetLocation();
				if (locationAccount == null)
				{
					return false;
				}

				var util = new EquationDateFormat();
				var ui = new UserInfo();
				var offlineAllowedDays = locationAccount.AllowedOfflineDays;

				// A zero allowance hides the offline switch. Stored offline mode can then stay
				// valid only while the day difference is 0 or less.
				if (offlineAllowedDays == 0)
					offlineSwitch.IsVisible = false;



				var offlineStatus = string.Empty;
				var offlineDate = string.Empty;
				// OfflineTimeStamp is read only when an OfflineMode entry exists. Without one,
				// both strings stay empty and the result is false.
				var info = UserInfoDataSource.GetUserInfo("OfflineMode");
				if (info != null)
				{
					offlineStatus = info.Value;
					offlineDate = UserInfoDataSource.GetUserInfo("OfflineTimeStamp").Value;
				}

				if (offlineStatus == "true")
				{
					// Example: with AllowedOfflineDays 3, a difference of 4 turns OfflineMode off
					// and returns false, while a difference of exactly 3 still returns true.
					var days = util.DateDifference(offlineDate);
					//when offline mode is turned on and today is another are allowed, we turn off offline mode
					if (days > offlineAllowedDays)
					{
						ui.Key = "OfflineMode";
						ui.Value = "false";
						result = false;
						UserInfoDataSource.UpdateUserInfo(ui);
						return result;
					}
					
					result = true;

				}
			}
			catch (Exception)
			{
            }
            return result;
		}
	}
}
