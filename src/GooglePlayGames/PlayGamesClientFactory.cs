/*
 * Chooses the game-services client at runtime: inside the Unity editor it always returns a dummy
 * client, and elsewhere a native client that wraps an Android client and uses the given
 * configuration.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.OurUtils;
    using UnityEngine;

    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient(
            PlayGamesClientConfiguration config)
        {
            if (Application.isEditor)
            {
                GooglePlayGames.OurUtils.Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                // The configuration is not used on this path.
                return new GooglePlayGames.BasicApi.DummyClient();
            }

            GooglePlayGames.OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
            return new GooglePlayGames.Native.NativeClient(config, new GooglePlayGames.Android.AndroidClient());
        }
    }
}
