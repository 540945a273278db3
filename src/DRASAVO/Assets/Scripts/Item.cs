/*
 * Registers each item with GameManager when it starts and shows its first sprite, so sprites needs
 * at least one entry. Save copies position, rotation, id and name into one reused record and
 * appends it to the save lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
    public int id;
    public List<Sprite> sprites;
    public string name;
    public int sound;

    private ItemData data = new ItemData();

    private void Start()
    {
        GameManager.control.items.Add(this);
        GetComponent<SpriteRenderer>().sprite = sprites[0];
    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.id = id;
        data.name = name;

        GameManager.control.lists.items.Add(data);
    }
}
