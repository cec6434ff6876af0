using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// Marks how AtomHelper walks this object: ignore skips the subtree, treeEnd makes it a leaf.
    /// </summary>
    public class AtomInfo : MonoBehaviour
    {
        public bool ignore;
        public bool treeEnd;
    }
}
