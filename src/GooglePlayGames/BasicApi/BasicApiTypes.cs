using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The explicit values are part of the API, so they must not be renumbered.
    /// </summary>
    public enum DataSource
    {

        /// <summary>
        /// Specifies that the data can be read from the cache or from
        /// the network. This means that the result could be stale.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Specifies that the data should only be read from the network
        /// and not use the cache.  This requires connectivity to be available in
        /// order to succeed.
        /// </summary>
        ReadNetworkOnly = 1
    }

    /// <summary>
    /// Starts at 1, not 0. Because of that, default(LeaderboardTimeSpan) is not a defined member.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Query for the daily scores for the leaderboard.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Query for the weekly scores for the leaderboard.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Query for the all time scores for the leaderboard.
        ///
        /// Attention: use this value only internally. Scores added for AllTime will not be taken into account.
        /// </summary>
        AllTime = 3
    }

    /// <summary>
    /// Leaderboard collection type.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// The public collection.
        /// </summary>
        Public = 1,

        /// <summary>
        /// The social collection.
        /// </summary>
        Social = 2
    }

    /// <summary>
    /// Where users should appear on the leaderboard when loaded.
    /// Expanded permitted values are reserved as they will be added in a future release.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// TopScores - user's scores will not be loaded.
        /// </summary>
        TopScores = 1,
        /// <summary>
        /// The player will be centered on the screen but not loaded in the
        /// top scores section so the total number of scores shown will be equal
        /// to the page size (or less for small leaderboards).
        /// </summary>
        PlayerCentered = 2,
    }
}
