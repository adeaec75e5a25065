// Stand-in for UnityEngine's Application: data folder from GAME_DATA_PATH, language, frame rate; OpenURL and Quit are only logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened here, only logged, whereas Unity hands the URL to the system.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }
}
