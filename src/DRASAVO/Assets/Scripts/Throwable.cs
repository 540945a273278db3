/*
 * Registers each throwable with GameManager.control on Start. On Save, it appends a record of the
 * throwable's position, rotation quaternion and id to the manager's throwable save list.
 */
using UnityEngine;

public class Throwable : MonoBehaviour
{
    public int id;

    ThrowableData data = new ThrowableData();

    private void Start()
    {
        GameManager.control.throwables.Add(this);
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

        GameManager.control.lists.throwables.Add(data);
    }
}
