/*
 * Tracks hit points for an object that carries a HealthBar. Damage either rescales the bar or,
 * once health reaches zero, disables the object's colliders and, if explosive, spawns a prefab and
 * damages what lies within radius 5 on layerMask. It then fires onDestroy and, if destroy is set,
 * removes the GameObject. Explode is a separate call that pushes rigidbodies within radius 20.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(HealthBar))]
public class Destroyable : MonoBehaviour
{
    public int health;
    public bool destroy = true;

    public bool explosive;
    public LayerMask layerMask;
    public GameObject instantiatePrefab;

    public UnityEvent onDestroy;

    public void Damage(int damage)
    {
        health -= damage;

        // Health at or below zero forces the bar to 0, and the object's own 2D colliders are
        // switched off before the blast is resolved.
        if(health <= 0)
        {
            GetComponent<HealthBar>().healthDisplay = 0;
            foreach (Collider2D c in GetComponents<Collider2D>())
            {
                c.enabled = false;
            }
            if (explosive)
            {
                Instantiate(instantiatePrefab, transform.position, Quaternion.identity);
                Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 5, layerMask);

                foreach (Collider2D collider in colliders)
                {
                    // Player2D is checked before Enemy and Destroyable, so an object carrying
                    // several of these takes only the first match. A Destroyable hit for 50 may
                    // explode in turn, so blasts can chain.
                    if (collider.GetComponent<Player2D>() != null)
                    {
                        collider.GetComponent<Player2D>().Damage(20);
                    }
                    else if (collider.GetComponent<Enemy>() != null)
                    {
                        collider.GetComponent<Enemy>().Damage(50);
                    }
                    else if (collider.GetComponent<Destroyable>() != null && collider != GetComponent<Collider2D>())
                    {
                        collider.GetComponent<Destroyable>().Damage(50);
                    }
                }


            }
            onDestroy.Invoke();
            if (destroy)
            {
                Destroy();
            }
        }
        else
        {
            // The 0.01 factor treats 100 as a full bar: health 40 shows 0.4.
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }

    public void Destroy()
    {
        // This removes the whole GameObject, not just this component.
        Destroy(gameObject);
    }

    public void Explode()
    {
        // Each Rigidbody2D found on layerMask within 20 units gets AddExplosionForce, centred 2
        // units to the left of this object.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 20, layerMask);

        foreach (Collider2D collider in colliders)
        {
            if (collider.GetComponent<Rigidbody2D>() != null)
            {
                collider.GetComponent<Rigidbody2D>().AddExplosionForce(1000, transform.position + new Vector3(-2, 0, 0), 50) ;
                Debug.Log("Added explosion force to " + collider.name);
            }
        }
    }
}
