using UnityEngine;

namespace PirateKings.Framework.Services
{
    public static class PirateKingsSceneIndexes
    {
        private const int MAIN_SCENE = 3;

        public static bool IsMainSceneCurrentlyLoaded()
        {
            return Application.loadedLevel == MAIN_SCENE;
        }
    }
}
