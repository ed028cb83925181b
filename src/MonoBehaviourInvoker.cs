/*
 * Exposes Awake, OnEnable and Start as inspector events. Unity runs them in that order on first
 * activation, and OnEnable again on every re-enable.
 */
using UnityEngine;

public class MonoBehaviourInvoker : MonoBehaviour
{
    public EmptyEvent onStart;
    public EmptyEvent onAwake;
    public EmptyEvent onEnable;


    void Awake()
    {
        onAwake.Invoke();
    }

    void OnEnable()
    {
        onEnable.Invoke();
    }

    // Use this for initialization
    void Start()
    {
        onStart.Invoke();
    }
}
