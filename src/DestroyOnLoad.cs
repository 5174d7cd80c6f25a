/*
 * Removes its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }
}
