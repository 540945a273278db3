/*
 * Moves the player sideways with the Horizontal axis and, on an e press, acts on every collider
 * within reach. On Start it stores itself as GameManager.control.player and moves to the stored
 * playerPos. Damage lowers the health kept in GameManager.control, so the HUD and saves see a
 * single value.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Player2D : MonoBehaviour
{
    public float speed = 5;
    public float reach = 1.5f;

    Rigidbody2D rb;
    bool dead;

    private void Start()
    {
        GameManager.control.player = gameObject;
        transform.position = GameManager.control.playerPos;
        rb = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        Vector2 velocity = rb.velocity;
        // Only the x velocity is replaced each frame, so the vertical speed from physics carries
        // over untouched.
        velocity.x = Input.GetAxis("Horizontal") * speed;
        rb.velocity = velocity;

        if (Input.GetKeyDown("e"))
        {
            // One object can carry both an Interactable and a Note, and then it gets both.
            foreach (Collider2D collider in Physics2D.OverlapCircleAll(transform.position, reach))
            {
                if (collider.GetComponent<Interactable>() != null)
                {
                    collider.GetComponent<Interactable>().onInteract.Invoke();
                }
                if (collider.GetComponent<Note>() != null)
                {
                    Note note = collider.GetComponent<Note>();
                    GameManager.control.guiManager.OpenNote(note.title, note.body, note.id);
                }
            }
        }
    }

    public void Damage(int damageAmount)
    {
        GameManager.control.health -= damageAmount;
        // The dead flag starts Die only once, even if later hits push health further below zero.
        if (GameManager.control.health <= 0 && !dead)
        {
            dead = true;
            GameManager.control.StartCoroutine(GameManager.control.Die());
        }
    }
}
