using System;
using System.Collections.Generic;
using SharedClasses.Model;
using Xamarin.Forms;

namespace SharedClasses.Utilities
{
    /// <summary>
    /// App setting that need to be accessible across solution will be kept here.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Contains User Login details .
        /// </summary>
        /// <value>User Login Details.</value>
        public static UserLogin UserSession { get; set; }

        /// <summary>set and get the location code.</summary>
        public static string LocationCode { get; set; }

        /// <summary>
        /// Used when navigation will take place with value on next page.
        /// </summary>
        public static object NavArg { get; set; }

        /// <summary>
        /// Navigation timing stamps; their set accessors are internal, so other assemblies can only
        /// read them.
        /// </summary>
        public static DateTime TapInitited { get; set; }
        
        public static DateTime NavStartTime { get; internal set; }

        public static DateTime NavEndTime { get; internal set; }

        public static Enums.Sync SyncNavArg { get; set; }

        /// <summary>
        /// almost in all pages the setting is used so keeping it here so that less calls should be done.
        /// </summary>
        public static Settings Settings { get; set; }

        /// <summary>
        /// Page types that should reload their data; AddPagesToRefresh adds each one at most once.
        /// </summary>
        public static List<Type> PagesForDataRefresh { get; set; } = new List<Type>();

        public static TimeSpan AutoResetDuration { get; set; } = TimeSpan.FromDays(1);

        /// <summary>
        /// Category selected on the category reprint screen.
        /// </summary>
        public static CategoryListDisplay SelectedCategory { get; set; }
    }
}
