namespace SharedClasses.Utilities
{
    /// <summary>
    /// Names of the messages sent through IMessagingService.
    /// </summary>
    public static class MobileMessages
    {
        public const string AppSettingsSaved = "AppSettingsSaved";
    }
}
