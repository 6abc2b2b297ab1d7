/*
 * Despawns pooled objects after a delay measured in Main.WorldTime. TimedDespawn records a due
 * time, and Update despawns each entry whose time has been reached.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.PoolSystem;

public class TimedObjectsManager : SingletonBehaviour<TimedObjectsManager>
{
    private HashSet<DespawnPair> timedSet = new HashSet<DespawnPair>();
    private HashSet<DespawnPair> despawnSet = new HashSet<DespawnPair>();

    /// <summary>
    /// Due entries are gathered first because removing from timedSet while enumerating it would
    /// throw InvalidOperationException. despawnSet is cleared for the next frame.
    /// </summary>
    void Update()
    {
        float time = Main.WorldTime;
        foreach (var s in timedSet)
        {
            if (time >= s.time)
            {
                despawnSet.Add(s);
            }
        }
        foreach (var s in despawnSet)
        {
            s.objRef.Despawn();
            timedSet.Remove(s);
        }
        despawnSet.Clear();
    }

    public void TimedDespawn(UPRef objRef, float delay)
    {
        // A delay of zero or less despawns at once and records nothing.
        if(delay <= 0.0f)
        {
            objRef.Despawn();
            return;
        }
        timedSet.Add(new DespawnPair(delay + Main.WorldTime, objRef));
    }

    /// <summary>
    /// Uses the default field-by-field struct equality, so the same objRef with the same due time
    /// is stored only once.
    /// </summary>
    struct DespawnPair
    {
        public float time;
        public UPRef objRef;

        public DespawnPair(float time, UPRef objRef)
        {
            this.time = time;
            this.objRef = objRef;
        }
    }
}
