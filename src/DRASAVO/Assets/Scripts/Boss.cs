/*
 * Registers each boss with GameManager.control on Start. On Save, it copies the boss's position,
 * rotation quaternion, health, id and x scale into its one data record and appends that record to
 * the manager's boss save list.
 */
using UnityEngine;

public class Boss : MonoBehaviour
{
    public int id;
    public int health;

    BossData data = new BossData();

    private void Start()
    {
        GameManager.control.bosses.Add(this);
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
        data.health = health;
        data.id = id;
        data.dirX = transform.localScale.x;

        GameManager.control.lists.bosses.Add(data);
    }
}
