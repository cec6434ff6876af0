/*
 * A pickup that reacts when an object tagged Player enters it. It either records a storable item
 * or applies a functional effect to the current player. It then runs every registered callback and
 * destroys itself, and movers and animators use those callbacks to start when the prop is taken.
 */
using UnityEngine;
using DG.Tweening;

namespace DorviNex
{
    public class PropTrigger : MonoBehaviour
    {
        public delegate void PropTriggerCallBack();

        /// <summary>
        /// Key passed to the game manager when a storable item is collected.
        /// </summary>
        [AutoGenerateId]
        [ReadOnlyInInspector]
        public string uniqueId;

        public PropType propType;

        [HideInInspector]
        public PropFuncType functionalType;

        [HideInInspector]
        public GameObject effectAttachToPlayer;

        [HideInInspector]
        public float activeTime;


        [HideInInspector]
        public int itemId;

        private PropTriggerCallBack _callback;

        [HideInInspector]
        public bool canPickOnceEachLv = true;

        void Start()
        {

        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Player")
            {
                switch (propType)
                {
                    case PropType.StorageAble:
                        // With canPickOnceEachLv off, a storable prop is still consumed and still
                        // fires its callbacks, but it is not recorded.
                        if (canPickOnceEachLv)
                        {
							GameManager.Instance.CollectionItem(uniqueId);

							if (itemId == Const.ItemId_Flower) {
								SoundManager.Instance.PlaySound (SoundType.PickUpRose);
							}
                        }
                        break;
                    case PropType.Functional:
                        // Functional props hand their type, duration and player effect straight to
                        // the current player controller.
                        GameManager.Instance.curPlayerCtrl.UseProp(functionalType, activeTime, effectAttachToPlayer);
                        break;
                    default:
                        break;
                }
                // Callbacks run before the prop is destroyed, in the order they were added.
                if (_callback != null)
                {
                    _callback();
                }
                DestroySelf();
            }
        }

        public void AddCallBack(PropTriggerCallBack callback)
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

        public void RemoveCallBack(PropTriggerCallBack callback)
        {
            if (_callback != null)
            {
                _callback -= callback;
            }
        }

        private void DestroySelf()
        {
            Destroy(gameObject);
        }
    }
}
