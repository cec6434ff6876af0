using System;
using System.Collections;
using UnityEngine;
using FensaTra;

namespace DorviNex
{
    /// <summary>
    /// Loads a level prefab from Resources in the background and places one instance of it.
    /// </summary>
    public class LevelLoader : Singleton<LevelLoader>
    {
        // Progress of the running load, 0 to 1
        public float percent { get; private set; }

        private GameObject _currentLevel;

        /// <summary>
        /// Loads the prefab at the Resources path. When it is loaded, cleanup runs, then the level
        /// is instantiated, named as the prefab without "(Clone)" and passed to onComplete. A
        /// failed load passes null and runs no cleanup.
        /// </summary>
        public void Load(string path, Action<GameObject> onComplete, Action cleanup)
        {
            StartCoroutine(LoadRoutine(path, onComplete, cleanup));
        }

        private IEnumerator LoadRoutine(string path, Action<GameObject> onComplete, Action cleanup)
        {
            percent = 0f;
            ResourceRequest request = Resources.LoadAsync<GameObject>(path);
            while (!request.isDone)
            {
                percent = request.progress;
                yield return null;
            }
            percent = 1f;

            GameObject prefab = request.asset as GameObject;
            GameObject level = null;
            if (prefab != null)
            {
                if (cleanup != null)
                {
                    cleanup();
                }
                level = Instantiate(prefab);
                level.name = level.name.Replace(Const.CloneInName, string.Empty);
                _currentLevel = level;
            }

            if (onComplete != null)
            {
                onComplete(level);
            }
        }

        public void UnLoadCurrentLevel()
        {
            if (_currentLevel != null)
            {
                Destroy(_currentLevel);
            }
            _currentLevel = null;
        }
    }
}
