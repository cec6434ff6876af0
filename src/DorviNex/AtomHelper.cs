/*
 * Builds a cache of the leaf objects under a scene root, each with a world-space bounding box and
 * its position at cache time, and later compares those boxes against a query box to find which
 * objects need to change visibility. AtomHelper is a lazily created singleton reached through
 * helper, and ResetRootGameObject must run first: until it does, CheckArea returns null and
 * GetOriginPosition returns a sentinel. ResetRootGameObject walks the hierarchy through
 * ProcessTransform, which sizes each leaf with CalculateTransformBound. CheckArea only reports
 * objects; the caller is the one that activates or deactivates them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorviNex
{
    /// <summary>
    /// Holds one cached leaf: the object, its world bounds, and the position it had when the pack
    /// was built. The values cannot change after construction.
    /// </summary>
    public class AtomPack
    {
        private GameObject _obj;
        private Vector3 _max;
        private Vector3 _min;
        private Vector3 _orgPosition;

        public AtomPack()
        {

        }

        public AtomPack(GameObject obj, Vector3 min, Vector3 max)
        {
            _obj = obj;
            _min = min;
            _max = max;
            // The position is captured once here, so GetOriginPosition keeps returning it even
            // after the object is moved.
            _orgPosition = obj.transform.position;
        }

        public GameObject obj
        {
            get
            {
                return _obj;
            }
        }


        public Vector3 max
        {
            get
            {
                return _max;
            }
        }


        public Vector3 min
        {
            get
            {
                return _min;
            }
        }

        public Vector3 orgPosition
        {
            get
            {
                return _orgPosition;
            }
        }
    }

    /// <summary>
    /// 此助手用于处理场景中一些物体的视域控制
    /// 首先会遍历成一个Map用于查找目前摆放的情况
    /// 这样在检查时可以直接使用
    /// </summary>
    public class AtomHelper
    {
        /// <summary>
        /// Created on first access to helper and shared by every caller from then on.
        /// </summary>
        private static AtomHelper _instance;
        /// <summary>
        /// Keyed by GameObject instance ID. It is null until the first reset and then holds only
        /// leaf objects, never their parents.
        /// </summary>
        private Dictionary<int, AtomPack> _cachedData;

        private Vector3 _min;//整个node下物体的最小位置
        private Vector3 _max;//整个node下物体的最大位置

        public static AtomHelper helper
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AtomHelper();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 绑定游戏场景中的某个根物体
        /// </summary>
        /// <param name="root"></param>
        public GameObject[] ResetRootGameObject(GameObject root, bool invisibleAll = false)
        {
            // Reusing the same dictionary means each reset fully replaces the previous root's
            // entries.
            if (_cachedData != null)
            {
                _cachedData.Clear();
            }
            else
            {
                _cachedData = new Dictionary<int, AtomPack>();
            }

            ProcessTransform(root.transform, _cachedData);

            List<GameObject> list = new List<GameObject>();

            if (_cachedData.Count > 0)
            {
                bool first = true;
                // The overall box is the union of all leaf boxes. The first entry seeds it so that
                // a zero vector is never merged in.
                foreach (KeyValuePair<int, AtomPack> data in _cachedData)
                {
                    if (first)
                    {
                        _min = data.Value.min;
                        _max = data.Value.max;
                        first = false;
                    }
                    else
                    {
                        _min = Vector3.Min(_min, data.Value.min);
                        _max = Vector3.Max(_max, data.Value.max);
                    }

                    if (invisibleAll)
                    {
                        // Deactivating here lets a later CheckArea report every in-range object
                        // for showing.
                        data.Value.obj.SetActive(false);
                    }
                    list.Add(data.Value.obj);
                }
            }
            else
            {
                // With no leaves, for example when the root is marked ignore, the overall box
                // collapses to the root's position.
                _min = root.transform.position;
                _max = root.transform.position;
            }

            return list.ToArray();
        }


        /// <summary>
        /// Replaces the query's y range with the cached overall y range, so height never excludes
        /// an object and only x and z decide.
        /// </summary>
        public GameObject[] CheckAreaIgnoreY(Vector3 min, Vector3 max)
        {
            min.y = _min.y;
            max.y = _max.y;
            return CheckArea(min, max);
        }


        /// <summary>
        /// 检查此区域内需要显示和隐藏的物体
        /// </summary>
        /// <param name="min">min</param>
        /// <param name="max">max</param>
        /// <returns></returns>
        public GameObject[] CheckArea(Vector3 min, Vector3 max)
        {
            if (_cachedData == null)
            {
                return null;
            }

            if (_cachedData.Count == 0)
            {
                return new GameObject[0];
            }

            List<GameObject> list = new List<GameObject>();
            AtomPack pack;

            List<int> invalidKeys = new List<int>();
            foreach (KeyValuePair<int, AtomPack> data in _cachedData)
            {
                pack = data.Value;

                if(pack.obj == null)
                {
                    invalidKeys.Add(data.Key);
                    continue;
                }

                // Axis-aligned overlap test using strict comparisons, so boxes that only touch
                // still count. Example: a pack spanning x 0..2 against a query spanning x 3..5
                // gives 2 < 3, so contain is false.
                bool contain = !(pack.max.x < min.x || pack.max.y< min.y || pack.max.z < min.z || pack.min.x > max.x || pack.min.y > max.y || pack.min.z > max.z);

                if (!contain && pack.obj.activeInHierarchy)
                {
                    // Objects to hide are put at the front of the list and objects to show are
                    // appended, so every hide entry comes before every show entry.
                    list.Insert(0, pack.obj);
                }
                else if (contain && !pack.obj.activeInHierarchy)
                {
                    list.Add(pack.obj);
                }
            }

            // Entries whose object has been destroyed are removed only after the loop, because a
            // dictionary cannot be changed while it is being enumerated.
            for(int i=0; i<invalidKeys.Count; i++)
            {
                _cachedData.Remove(invalidKeys[i]);
            }
            invalidKeys.Clear();

            return list.ToArray();
        }

        public Vector3 GetOriginPosition(GameObject obj)
        {
            if (obj == null || _cachedData == null)
            {
                // Sentinel (0, -999, 0) for a null object or when no reset has happened yet.
                return Vector3.down * 999;
            }

            AtomPack pack;
            if (_cachedData.TryGetValue(obj.GetInstanceID(), out pack))
            {
                return pack.orgPosition;
            }
            else
            {
                // Objects that are not cached leaves fall back to their current position.
                return obj.transform.position;
            }
        }

        private void ProcessTransform(Transform transform, Dictionary<int, AtomPack> data)
        {
            int childCount = transform.childCount;

            AtomInfo info = transform.GetComponent<AtomInfo>();
            // An ignored object is skipped together with its whole subtree.
            if (info != null && info.ignore)
            {
                return;
            }

            // A node is a leaf when it has no children or its AtomInfo sets treeEnd. A treeEnd
            // node's descendants are still folded into its bounds but are never cached on their
            // own.
            if (childCount > 0 && (info == null || !info.treeEnd))
            {
                for (int i = 0; i < childCount; i++)
                {
                    ProcessTransform(transform.GetChild(i), data);
                }
            }
            else
            {
                Vector3 min = Vector3.zero, max = Vector3.zero;
                CalculateTransformBound(transform, ref min, ref max);

                // When no collider or renderer was found, the bounds collapse to the object's
                // position.
                if (Vector3.SqrMagnitude(max - min) == 0)
                {
                    min = transform.position;
                    max = transform.position;
                }

                AtomPack pack = new AtomPack(transform.gameObject, min, max);
                data.Add(pack.obj.GetInstanceID(), pack);
            }
        }

        /// <summary>
        /// Grows min and max to cover the world bounds of every collider and every non-particle
        /// renderer on this transform and all of its descendants. A zero-size box (min equal to
        /// max) counts as empty, so the first bound found replaces it instead of being merged with
        /// it.
        /// </summary>
        private void CalculateTransformBound(Transform transform, ref Vector3 min, ref Vector3 max)
        {
            Collider collider = transform.GetComponent<Collider>();
            if (collider != null)
            {
                if (Vector3.SqrMagnitude(max - min) == 0)
                {
                    max = collider.bounds.max;
                    min = collider.bounds.min;
                }
                else
                {
                    max = Vector3.Max(max, collider.bounds.max);
                    min = Vector3.Min(min, collider.bounds.min);
                }
            }

            Renderer renderer = transform.GetComponent<Renderer>();
            if (renderer != null && renderer as ParticleSystemRenderer == null)
            {
                if (Vector3.SqrMagnitude(max - min) == 0)
                {
                    max = renderer.bounds.max;
                    min = renderer.bounds.min;
                }
                else
                {
                    max = Vector3.Max(max, renderer.bounds.max);
                    min = Vector3.Min(min, renderer.bounds.min);
                }
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                CalculateTransformBound(transform.GetChild(i), ref min, ref max);
            }
        }
    }
}
