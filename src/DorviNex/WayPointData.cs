using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// One recorded point of the player's path; time is in seconds, deltaTime is the time since
    /// the point before.
    /// </summary>
    public class WayPointData
    {
        public Vector3 position;
        public Quaternion rotation;
        public bool isTransmission;
        public bool isAlive;
        public double time;
        public float deltaTime;

        public WayPointData(Vector3 pos, Quaternion rotate, bool isTransmission, bool isAlive, double time, float durTime)
        {
            position = pos;
            rotation = rotate;
            this.isTransmission = isTransmission;
            this.isAlive = isAlive;
            this.time = time;
            deltaTime = durTime;
        }
    }
}
