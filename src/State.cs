/*
 * Base MonoBehaviour for application states: OnEnter and OnExit are empty virtual hooks for
 * subclasses, and Owner holds a reference to the owning object of type T.
 */
using UnityEngine;
public class State<T> : MonoBehaviour
{
    private T mOwner;

    public virtual void OnEnter() {}
    public virtual void OnExit() {}

    public T Owner
    {
        get
        {
            return mOwner;
        }

        set
        {
            mOwner = value;
        }
    }

}
