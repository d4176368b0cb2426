using UnityEngine;

public class EffectPlayOver : MonoBehaviour
{
    public void OnParticleSystemStopped()
    {
        BaseManager<PoolMgr>.Instance.PushObj(gameObject);
    }
}
