using UnityEngine;

public static class ColliderExtensions
{
    /// <summary>
    /// Raycast against the collider from the main camera.
    /// Returns true if it hit, false otherwise.
    /// </summary>
    /// <param name="collider">
    /// A <see cref="Collider"/>
    /// </param>
    /// <param name="screenCoordinate">
    /// A <see cref="Vector2"/>
    /// </param>
    /// <returns>
    /// A <see cref="System.Boolean"/>
    /// </returns>
    public static bool HitTest(this Collider collider, Vector2 screenCoordinate)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenCoordinate);
        RaycastHit hit;
        if (collider.Raycast(ray, out hit, 100.0f))
        {
            return true;
        }

        return false;
    }
}
