using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// Settings on the root of each level prefab, read by LevelData.Create.
    /// </summary>
    public class LevelConfig : MonoBehaviour
    {
        // Lives before the coat bonus
        public int life;
        // Advised clear time in seconds
        public float starTime;
        // Advised number of pickups
        public int starCollection;
        // Ask for a rating on the first clear
        public bool popRate;
        public bool autoRevive;
        public bool disableUserAct;
    }
}
