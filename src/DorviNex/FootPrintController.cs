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

        // Made on first use, so a copy of this object never shares it
        private Queue<GameObject> _prints;
        private Vector3 _lastPosition;

        void OnEnable()
        {
            _lastPosition = transform.position;
        }

        void Update()
        {
            if (footPrintPrefab == null || Vector3.Distance(transform.position, _lastPosition) < step)
            {
                return;
            }
            _lastPosition = transform.position;
            if (_prints == null)
            {
                _prints = new Queue<GameObject>();
            }
            _prints.Enqueue(Instantiate(footPrintPrefab, transform.position, transform.rotation) as GameObject);
            if (_prints.Count > maxPrints)
            {
                Destroy(_prints.Dequeue());
            }
        }

        void OnDestroy()
        {
            if (_prints == null)
            {
                return;
            }
            foreach (GameObject print in _prints)
            {
                if (print != null)
                {
                    Destroy(print);
                }
            }
            _prints.Clear();
        }
    }
}
