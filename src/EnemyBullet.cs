/*
 * Each physics step, the bullet casts a 0.5-unit ray along its facing and, if that misses, a line
 * from last step's position, catching colliders crossed between steps. Any hit destroys the
 * bullet, damaging Player2D when tagged Player.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    [HideInInspector]
    public Rigidbody2D rb;

    public float height;
    public float speed;
    public int damage;

    public LayerMask layerMask;

    Vector3 lastPos;

    private void Awake()
    {
        // Starting at the spawn point, the first linecast spans only the first step's movement.
        lastPos = transform.position;
        rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {

        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.rotation * Vector2.up, 0.5f, layerMask);
        

        if (hit.collider != null)
        {
            if (hit.collider.tag == "Player")
            {
                hit.collider.GetComponent<Player2D>().Damage(damage);
            }

            Destroy(gameObject);
        }
        else
        {
            hit = Physics2D.Linecast(lastPos, transform.position, layerMask);

            if (hit.collider != null)
            {
                if (hit.collider.tag == "Player")
                {
                    hit.collider.GetComponent<Player2D>().Damage(damage);
                }

                Destroy(gameObject);
            }
        }
        // Updated after both casts so the next linecast covers this step's travel.
        lastPos = transform.position;
        Debug.DrawLine(transform.position, transform.position + transform.rotation * Vector2.up * 0.5f);
    }

    /// <summary>
    /// Only fires the Animator trigger and does not destroy the bullet.
    /// </summary>
    public void Die()
    {
        GetComponent<Animator>().SetTrigger("Die");
    }
}
