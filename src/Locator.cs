using UnityEngine;

/// <summary>
/// This class is used for tagging GameObjects with a locator so that you can find them by getting their transforms
/// to use for things like positioning cameras.
/// </summary>
public class Locator : MonoBehaviour 
{
    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position - Vector3.right / 2.0f, transform.position + Vector3.right / 2.0f);
        Gizmos.DrawLine(transform.position - Vector3.up / 2.0f, transform.position + Vector3.up / 2.0f);
    } //OnDrawGizmos()
} //Locator
