/*
 * Destroys an effect once every particle system under it has finished. The systems, children
 * included, are collected once in Start and polled every frame. When none is alive, destroyTarget
 * is destroyed, or this object if no target is set.
 */
using UnityEngine;


public class ParticleAutoDestruction : MonoBehaviour
{

    public GameObject destoryTarget;

    private ParticleSystem[] particleSystems;

    void Start()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();

    }

    void Update()
    {
        bool isAllDestroyed = true;
        foreach (ParticleSystem ps in particleSystems)
        {
            // Passing true also counts the system's child particle systems as alive.
            if (ps.IsAlive(true))
            {
                isAllDestroyed = false;
            }
        }

        if (isAllDestroyed)
        {
            if (destoryTarget != null)
            {
                Destroy(destoryTarget);
            }
            else
            {
                Destroy(this.gameObject); //如果落空，则直接摧毁自己
            }
        }
    }
}
