/*
 * Drops a copy of the prefab at the object's position and rotation each time it has moved at least
 * step from the last drop, keeping the copies in a queue so the oldest is destroyed once there are
 * more than maxPrints. OnEnable resets the reference point, and OnDestroy removes whatever prints
 * remain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// On the player: while enabled, leaves a print every step of distance; the oldest prints go
    /// once there are more than maxPrints.
    /// </summary>
    public class FootPrintController : MonoBehaviour
    {
        public GameObject footPrintPrefab;
        public float step = 0.5f;
        public int maxPrints = 20;

        private Queue<GameObject> _prints = new Queue<GameObject>();
        private Vector3 _lastPosition;

        void OnEnable()
        {
            _lastPosition = transform.position;
        }

        void Update()
        {
            // Distance is measured from the last print, not the last frame, so slow movement still
            // adds up to a print. A null prefab leaves no prints.
            if (footPrintPrefab == null || Vector3.Distance(transform.position, _lastPosition) < step)
            {
                return;
            }
            _lastPosition = transform.position;
            _prints.Enqueue(Instantiate(footPrintPrefab, transform.position, transform.rotation));
            // Only one print is added per frame, so one removal keeps the count at maxPrints: with
            // 20, the 21st print destroys the first.
            if (_prints.Count > maxPrints)
            {
                Destroy(_prints.Dequeue());
            }
        }

        void OnDestroy()
        {
            foreach (GameObject print in _prints)
            {
                // A print already destroyed compares equal to null through Unity's overloaded
                // check, so it is skipped.
                if (print != null)
                {
                    Destroy(print);
                }
            }
            _prints.Clear();
        }
    }
}
