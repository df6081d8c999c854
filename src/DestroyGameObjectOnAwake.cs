/*
 * Destroys the Inspector-assigned target object at once, as soon as this component wakes.
 */
using UnityEngine;

public class DestroyGameObjectOnAwake : MonoBehaviour
{
    [SerializeField]
    private GameObject target;

    void Awake()
    {
        DestroyImmediate(target);
    }
}
