/*
 * Registers the object with GameManager.control on Start. On Save, it appends its sibling index,
 * position and rotation quaternion to the manager's position list; the index tells which child of
 * its parent the object was.
 */
using UnityEngine;

public class PositionSaver : MonoBehaviour
{
    PositionData data = new PositionData();

    private void Start()
    {
        GameManager.control.objects.Add(this);
    }

    public void Save()
    {
        data.index = transform.GetSiblingIndex();
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        GameManager.control.lists.positions.Add(data);
    }
}
