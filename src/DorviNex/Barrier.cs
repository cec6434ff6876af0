/*
 * Makes a tagged trigger object break when something at least as hard touches it, either another
 * barrier or the player. Breaking spawns an optional effect, plays a sound and destroys the
 * object, and it happens once per object.
 */
using FensaTra;
using UnityEngine;

namespace DorviNex
{
    //障碍物
    [RequireComponent(typeof(BoxCollider))]
    public class Barrier : MonoBehaviour
    {
        //障碍物坚硬等级，默认为普通坚硬
        public BarrierHardnessType hardness = BarrierHardnessType.Normal;
        //碰触之后消失的特效
        public GameObject brokenEffectPrefab;

        public SoundType brokenSound = SoundType.Death;

        void Awake()
        {
            // The tag is how another barrier's OnTriggerEnter recognises this object as a barrier.
            gameObject.tag = "Barrier";
        }

        void OnTriggerEnter(Collider other)
        {
            string tag = other.gameObject.tag;

            //检测2种东西
            if ("Barrier" == tag)
            {
                Barrier colliderBarrier = other.gameObject.GetComponent<Barrier>();
                //对方没有坚硬等级，默认为软
                BarrierHardnessType colHardness = colliderBarrier == null ? BarrierHardnessType.Soft : colliderBarrier.hardness;
                //需要比较出，谁会消失
                if (hardness <= colHardness)
                {
                    // Equal hardness also breaks this barrier, so two barriers of the same level
                    // both break, each from its own trigger call. The comparison follows the
                    // enum's underlying value order.
                    Broken();
                }
            }
            else if ("Player" == tag)
            {
                PlayerController player = other.gameObject.GetComponent<PlayerController>();
                if (player)
                {
                    CheckWillBroken(player.hardness);
                }

            }
        }

        void CheckWillBroken(BarrierHardnessType colliderHardness)
        {
            if (hardness <= colliderHardness)
            {
                Broken();
            }
        }

        private bool _hasBroken = false;

        public void Broken()
        {
            // Stops a second contact in the same frame from spawning another effect and sound
            // before the deferred Destroy takes effect.
            if (_hasBroken)
            {
                return;
            }
            //不要把特效记到刷出来的barrier中，因为那样没法播放
            _hasBroken = true;
            if (brokenEffectPrefab != null)
            {
                GameObject effect = Instantiate(brokenEffectPrefab, transform.position, brokenEffectPrefab.transform.rotation);
                // The effect goes under this barrier's parent rather than the barrier itself, so
                // it survives the Destroy below.
                effect.transform.parent = transform.parent;
            }
            Singleton<SoundManager>.Instance.PlaySound(brokenSound);
            Destroy(gameObject);
        }

    }
}
