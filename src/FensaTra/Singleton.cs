/*
 * Singleton gives lazy access to one component of type T: it uses an existing one from the scene
 * or creates a new object kept across scene loads. Once any Singleton component of that type is
 * destroyed, Instance returns null for the rest of the run.
 */
using UnityEngine;

// 单例模式
namespace FensaTra
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static object _lock = new object();

        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        // When several components of T exist, the first one found is cached and
                        // returned, and no new object is created.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            // A new object is created only when none is found; its name includes
                            // the type, and it survives scene loads.
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = "(singleton) " + typeof(T).ToString();

                            DontDestroyOnLoad(singleton);
                        }
                    }

                    return _instance;
                }
            }
        }

        private static bool applicationIsQuitting = false;

        /// <summary>
        /// The flag is static per T, so destroying any one of its components turns Instance to
        /// null.
        /// </summary>
        public void OnDestroy()
        {
            applicationIsQuitting = true;
        }
    }
}
