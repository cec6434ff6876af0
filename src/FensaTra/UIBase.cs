/*
 * Base panel whose Open and Close only show or hide its game object; subclasses may override both.
 */
using UnityEngine;

namespace FensaTra
{
    public class UIBase : MonoBehaviour
    {
        public virtual void Open()
        {
            this.gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
