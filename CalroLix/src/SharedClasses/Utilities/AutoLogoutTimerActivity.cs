/*
 * Clears saved prompt field content once it is older than a preservation period read from user
 * info, which defaults to 30 seconds. It does this both when the timer starts and on each
 * scheduled tick. On each tick it also removes the stored StoppedTimerTime preference, either when
 * expired time is reported or during the first ten minutes of hour 2. Any exception is swallowed.
 */
using System;
using System.Threading.Tasks;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using SharedClasses.Model;
using Xamarin.Essentials;

namespace SharedClasses.Utilities
{
    public class AutoLogoutTimerActivity : ITimerActivity
    {
        private DateTimeOffset logoutThresholdTime;
        private int ppTime;
        private UserInfo userInfo;

        public string ActivityName => typeof(AutoLogoutTimerActivity).Name;

        public async Task OnScheduleTaskAsync(bool hasTimeExpired)
        {
            try
            {
                await CheckPromptPreservation();
                // Only the Hour of this value (2) is read below, so building it on tomorrow's date
                // with a zero offset does not change the check.
                logoutThresholdTime = new DateTimeOffset(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 2, 0, 0, TimeSpan.Zero).AddDays(1);

                // && binds before ||, so hasTimeExpired alone is enough to remove the preference.
                if (DateTimeOffset.Now.Hour == logoutThresholdTime.Hour
                    && DateTimeOffset.Now.Minute <= 10
                    || hasTimeExpired)
                {
                    Preferences.Remove("StoppedTimerTime");
                }
            }
            catch (Exception ex)
            {
                //Do nothing
            }
        }

        private async Task CheckPromptPreservation()
        {
            try
            {
                userInfo = UserInfoDataSource.GetUserInfo("Prompt Preservation");
                // A missing record or a non-numeric value leaves ppTime at 0, which becomes 30; a
                // stored "45" stays 45 seconds.
                int.TryParse(userInfo?.Value, out ppTime);
                ppTime = ppTime <= 0 ? 30 : ppTime;

                userInfo = UserInfoDataSource.GetUserInfo("PromptFieldContent");

                if (userInfo != null && !string.IsNullOrWhiteSpace(userInfo.Value))
                {
                    if (DateTime.Now.Ticks >= userInfo.Modified.AddSeconds(ppTime).Ticks)
                    {
                        UserInfoDataSource.UpdateUserInfo(new UserInfo { Key = "PromptFieldContent", Value = string.Empty });
                    }
                }
            }
            catch (Exception ex)
            {
                //Do nothing
            }
        }

        public async Task OnStartTaskAsync()
        {
            await CheckPromptPreservation();
        }
    }
}
