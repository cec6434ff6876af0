/*
 * Factory contract that supplies a TokenClient and a PlatformConfiguration.
 */
using GooglePlayGames.Native.PInvoke;
using UnityEngine;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        TokenClient CreateTokenClient();
        PlatformConfiguration CreatePlatformConfiguration();
    }
}
