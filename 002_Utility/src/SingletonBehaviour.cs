using UnityEngine;

/// <summary>
/// A behaviour of which the scene holds one; the latest one created is Inst.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    public static T Inst { get; private set; }

    protected SingletonBehaviour()
    {
        Inst = (T)this;
    }
}
