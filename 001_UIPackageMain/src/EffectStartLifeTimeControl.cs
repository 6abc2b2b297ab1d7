/*
 * At Start, multiplies the constant start lifetime of every active ParticleSystem on this object
 * and its children by startLifetimeMultiplier.
 */
using UnityEngine;

public class EffectStartLifeTimeControl : MonoBehaviour
{
    public float startLifetimeMultiplier = 1;

    // Use this for initialization
    void Start()
    {
        var pss = GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in pss)
        {
            SetStartLifeTime(ps);
        }
    }

    void SetStartLifeTime(ParticleSystem ps)
    {
        if(ps == null)
        {
            return;
        }
        ParticleSystem.MainModule main = ps.main;
        ParticleSystem.MinMaxCurve lifetime = main.startLifetime;
        // Only the constant is scaled. MinMaxCurve is a struct copy, so it has to be assigned back
        // through main for the change to take effect.
        lifetime.constant *= startLifetimeMultiplier;
        main.startLifetime = lifetime;
    }
}
