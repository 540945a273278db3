/*
 * Loads the scene named by level when an object tagged Player enters this trigger.
 */
using UnityEngine;

public class NextLevel : MonoBehaviour
{
    public string level;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            GameManager.control.GoToScene(level);
        }
    }
}
