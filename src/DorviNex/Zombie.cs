/*
 * An enemy that keeps death listeners and, when asked whether a box encloses it, notifies them and
 * destroys itself.
 */
using UnityEngine;

namespace DorviNex
{
    public class Zombie : MonoBehaviour
    {
        public delegate void ZombieDeadCallBack();

        private Collider _collider;

        private ZombieDeadCallBack _callback;

        void Start()
        {
            _collider = GetComponent<Collider>();
        }

        public void AddCallBack(ZombieDeadCallBack callback)
        {
            if (_callback == null)
            {
                _callback = callback;
            }
            else
            {
                _callback += callback;
            }
        }

        public void RemoveCallBack(ZombieDeadCallBack callback)
        {
            if (_callback != null)
            {
                _callback -= callback;
            }
        }

        public bool CheckSealedArea(Vector3 min, Vector3 max)
        {
            // Each check is zero in x and z only when that collider corner lies inside the box;
            // height is ignored. With min (0,0,0), max (4,0,4) and bounds.max (3,1,5), the last
            // check gives z 1 and returns false.
            Vector3 offset = Vector3.Min(_collider.bounds.min, min) - min;
            if (offset.x != 0 || offset.z != 0)
            {
                return false;
            }
            offset = Vector3.Max(_collider.bounds.min, max) - max;
            if (offset.x != 0 || offset.z != 0)
            {
                return false;
            }

            offset = Vector3.Min(_collider.bounds.max, min) - min;
            if (offset.x != 0 || offset.z != 0)
            {
                return false;
            }
            offset = Vector3.Max(_collider.bounds.max, max) - max;
            if (offset.x != 0 || offset.z != 0)
            {
                return false;
            }
            // Reached only when both corners are inside, so an enclosed zombie is removed during
            // the check itself.
            DestroySelf();
            return true;
        }

        private void DestroySelf()
        {
            // Listeners run before the object is destroyed.
            if (_callback != null)
            {
                _callback();
            }
            GameObject.Destroy(gameObject);
        }
    }
}
