using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Visibility of the event that can be assigned via the Play Games Developer console.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// The event should be not shown to the player unless the game reveals it.  The game
        /// can unlock a hidden event via IncrementQuest or IncrementEvent.  Once the event is
        /// unlocked the event is visible to the player.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// The event should be shown to the player.
        /// </summary>
        Revealed = 2,
    }

    /// <summary>
    /// Events client.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches the all events and notifies the callback with the result.
        /// </summary>
        /// <param name="source">Determines if the data should be fetched from the
        /// cache or from the backend (network).</param>
        /// <param name="callback">Returns a status (used to determine if
        /// the call succeeded) and a list of Event objects.</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);


        /// <summary>
        /// Fetch the event with the given eventId and notifies the callback via IEvent.
        /// Note, if the event isn't found, the result is success, but the
        /// IEvent is null.
        /// </summary>
        /// <param name="source">Determines if the data should be fetched from the
        /// cache or from the backend (network).</param>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="callback">Returns a status (used to determine if
        /// the call succeeded) and an IEvent.</param>
        void FetchEvent(DataSource source, String eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event by the specified number of steps.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="stepsToIncrement">The number of steps to increase.  Must be
        /// greater than zero.  If the number of steps is negative, the call is ignored
        /// and you'll likely find a message in the log about the problem.</param>
        void IncrementEvent(String eventId, uint stepsToIncrement);
    }
}
