// Stand-in for Google Play Games' PlayGamesPlatform: activating it does nothing more; sign-in goes through UnityEngine.Social.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;

        public static void Activate()
        {
        }
    }
}
