// Stand-in for UnityEngine's Social and UnityEngine.SocialPlatforms' ILocalUser: sign-in succeeds with the player id in GAME_PLAYER_ID and fails when it is unset.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public string id { get; private set; } = "0";

            public void Authenticate(Action<bool> callback)
            {
                string player_id = Environment.GetEnvironmentVariable("GAME_PLAYER_ID");
                if (string.IsNullOrEmpty(player_id))
                {
                    callback(false);
                    return;
                }
                id = player_id;
                callback(true);
            }
        }

        private static readonly LocalUser local_user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return local_user; }
        }
    }
}
