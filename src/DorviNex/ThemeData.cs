/*
 * Holds one theme's prefab sets, assigned in the Unity inspector and read-only at runtime: a Theme
 * key, arrays of front, window and panel prefabs, and a single back prefab.
 */
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// Serializable lets Unity save and edit these private SerializeField fields inside whatever
    /// component holds a ThemeData.
    /// </summary>
    [System.Serializable]
    public class ThemeData
    {
        [SerializeField]
        private Theme _name;
        /// <summary>
        /// Returns the Theme value this set is keyed by. There is no setter.
        /// </summary>
        public Theme name
        {
            get
            {
                return _name;
            }
        }

        [SerializeField]
        private GameObject[] _frontPrefabs;
        public GameObject[] frontPrefabs
        {
            get
            {
                return _frontPrefabs;
            }
        }

        [SerializeField]
        private GameObject[] _windowPrefabs;
        public GameObject[] windowPrefabs
        {
            get
            {
                return _windowPrefabs;
            }
        }

        [SerializeField]
        private GameObject[] _panelPrefabs;
        public GameObject[] panelPrefabs
        {
            get
            {
                return _panelPrefabs;
            }
        }

        [SerializeField]
        private GameObject _backPrefab;
        public GameObject backPrefab
        {
            get
            {
                return _backPrefab;
            }
        }
    }
}
