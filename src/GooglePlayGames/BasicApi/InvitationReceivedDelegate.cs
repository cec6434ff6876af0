namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    /// <summary>
    /// Invitation received delegate.
    ///  Used to notify the game when an invitation to a multiplayer game is
    ///  received from some other player.
    /// </summary>
    /// <param name='invitation'>
    /// The <see cref="Invitation"/> object that represents the invitation.
    /// </param>
    /// <param name='shouldAutoAccept'>
    /// Whether this invitation is persistent.  If true, the callback should
    /// be remembered by the game and called until the user accepts or declines
    /// the invitation.
    /// </param>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
