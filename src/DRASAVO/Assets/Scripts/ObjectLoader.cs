/*
 * Restores saved door states and object transforms onto this object's children from the game
 * manager's lists. It then registers itself with the manager, which holds the reference for later
 * loads. Start applies saved data only while the manager's loading flag is set. Each saved entry
 * addresses a child by index, so the child order must match the order used when saving.
 */
using UnityEngine;

public class ObjectLoader : MonoBehaviour
{
    void Start()
    {
        if (GameManager.control.loading)
        {
            LoadScene();
        }
        GameManager.control.objectLoader = this;
    }

    public void LoadScene()
    {
        bool verification = true;

        //Doors
        for (int i = 0; i < GameManager.control.lists.doors.Count; i++)
        {
            DoorData d = GameManager.control.lists.doors[i];
            if (!verification)
            {
                Debug.LogError("ERROR WHEN LOADING DOOR DATA");
            }

            verification = false;
            GameObject current = transform.GetChild(d.index).gameObject;
            current.GetComponent<Door>().open = d.open;
            // An open door gets its opened look: the dark overlay is hidden, its colliders are
            // turned off so it can be passed, and it is drawn on the Background layer with its
            // third sprite.
            if (current.GetComponent<Door>().open)
            {
                current.GetComponent<Door>().dark.SetActive(false);
                foreach (Collider2D col in current.GetComponents<Collider2D>())
                {
                    col.enabled = false;
                }
                current.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                current.GetComponent<SpriteRenderer>().sprite = current.GetComponent<Door>().sprites[2];
            }
            current.GetComponent<Door>().locked = d.locked;
            current.GetComponent<Door>().disabled = d.disabled;
            current.GetComponent<Door>().special = d.special;
            verification = true;
        }
        Debug.Log("Loaded Doors");

        //Positions
        for (int i = 0; i < GameManager.control.lists.positions.Count; i++)
        {
            PositionData p = GameManager.control.lists.positions[i];
            if (!verification)
            {
                Debug.LogError("ERROR WHEN LOADING DOOR DATA");
            }

            verification = false;
            GameObject current = transform.GetChild(p.index).gameObject;
            current.transform.position = new Vector3(p.posX, p.posY, p.posZ);
            // Rotation is rebuilt from the four stored quaternion components rather than from
            // angles.
            current.transform.rotation = new Quaternion(p.rotX, p.rotY, p.rotZ, p.rotW);
            verification = true;
        }
        Debug.Log("Loaded Other Objects");
    }
}
