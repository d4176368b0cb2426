/*
 * Returns this particle effect's object to the pool when its particle system stops.
 */
using UnityEngine;

public class EffectPlayOver : MonoBehaviour
{
    public void OnParticleSystemStopped()
    {
        PoolMgr.Instance.PushObj(gameObject);
    }
}
