using UnityEngine;

public static class Rigidbody2DExtensions
{
    // Pushes the body away from the explosion, the force fading to nothing at the radius.
    public static void AddExplosionForce(this Rigidbody2D rb, float explosionForce, Vector2 explosionPosition, float explosionRadius)
    {
        Vector2 direction = (Vector2)rb.transform.position - explosionPosition;
        float falloff = 1 - direction.magnitude / explosionRadius;
        if (falloff > 0)
        {
            rb.AddForce(direction.normalized * (explosionForce * falloff));
        }
    }
}
