namespace SharedClasses.Services
{
    using System;
    using CalroLix.Interfaces;

    /// <summary>
    /// PubSub message services.
    /// </summary>
    public class MessagingService : IMessagingService
    {

        /// <summary>
        /// Gets or sets event used for delegates.
        /// </summary>
        EventHandler IMessagingService.SendMessage { get; set; }
    }
}
