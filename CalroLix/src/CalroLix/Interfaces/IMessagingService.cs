/*
 * Contract exposing one settable EventHandler named SendMessage.
 */
using System;

namespace CalroLix.Interfaces
{
    public interface IMessagingService
    {
        EventHandler SendMessage { get; set; }
    }
}
