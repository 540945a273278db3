/*
 * Rebuilds saved items, enemies, bosses and throwables from GameManager.control.lists as children
 * of this object. Each entry is instantiated from the prefab list for its kind, indexed by its
 * saved id, and given its saved position and rotation. Start loads only when
 * GameManager.control.loading is set, then registers this loader with GameManager. LoadScene
 * clears any previous children first and clears the loading flag at the end.
 */
using UnityEngine;

public class EnvironmentLoader : MonoBehaviour
{
    void Start()
    {
        if (GameManager.control.loading)
        {
            LoadScene();
        }

        GameManager.control.environmentLoader = this;
    }

    public void ResetScene()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop and every old child is reached.
            Destroy(transform.GetChild(i).gameObject);
        }
    }
    public void LoadScene()
    {
        ResetScene();
        bool canLoad = true;

        foreach (ItemData item in GameManager.control.lists.items)
        {
            if (!canLoad)
            {
                Debug.LogError("ERROR WHEN LOADING ITEM DATA");
            }
            
            canLoad = false;

            // Each saved id must be a valid index into its prefab list.
            GameObject itemObject = Instantiate(GameManager.control.itemPrefabs[item.id]);
            itemObject.transform.position = new Vector3(item.posX, item.posY, item.posZ);
            // The rotation is rebuilt from the four raw quaternion components stored at save time.
            itemObject.transform.rotation = new Quaternion(item.rotX, item.rotY, item.rotZ, item.rotW);
            itemObject.GetComponent<Item>().name = item.name;
            itemObject.transform.SetParent(transform);
            canLoad = true;
        }

        Debug.Log("Loaded Items");

        foreach (EnemyData enemy in GameManager.control.lists.enemies)
        {
            if (!canLoad)
            {
                Debug.LogError("ERROR WHEN LOADING ENEMY DATA");
            }

            canLoad = false;

            GameObject enemyObject = Instantiate(GameManager.control.enemyPrefabs[enemy.id]);
            enemyObject.GetComponent<Enemy>().health = enemy.health;
            // dirX becomes the x scale, restoring which way the enemy faces.
            enemyObject.transform.localScale = new Vector3(enemy.dirX, 1, 1);
            enemyObject.transform.position = new Vector3(enemy.posX, enemy.posY, enemy.posZ);
            enemyObject.transform.rotation = new Quaternion(enemy.rotX, enemy.rotY, enemy.rotZ, enemy.rotW);
            enemyObject.transform.SetParent(transform);
            canLoad = true;
        }

        Debug.Log("Loaded Enemies");

        foreach (BossData boss in GameManager.control.lists.bosses)
        {
            if (!canLoad)
            {
                Debug.LogError("ERROR WHEN LOADING BOSS DATA");
            }

            canLoad = false;

            GameObject bossObject = Instantiate(GameManager.control.bossPrefabs[boss.id]);
            bossObject.GetComponent<Boss>().health = boss.health;
            bossObject.transform.position = new Vector3(boss.posX, boss.posY, boss.posZ);
            bossObject.transform.rotation = new Quaternion(boss.rotX, boss.rotY, boss.rotZ, boss.rotW);
            bossObject.transform.SetParent(transform);
            canLoad = true;
        }

        Debug.Log("Loaded Bosses");

        foreach(ThrowableData throwable in GameManager.control.lists.throwables)
        {
            if (!canLoad)
            {
                Debug.LogError("ERROR WHEN LOADING THROWABLE DATA");
            }

            canLoad = false;

            GameObject throwableObject = Instantiate(GameManager.control.throwablePrefabs[throwable.id]);

            throwableObject.transform.position = new Vector3(throwable.posX, throwable.posY, throwable.posZ);
            throwableObject.transform.rotation = new Quaternion(throwable.rotX, throwable.rotY, throwable.rotZ, throwable.rotW);
            throwableObject.transform.SetParent(transform);
            canLoad = true;
        }
        Debug.Log("Loaded Throwables");

        // With loading cleared, a later Start of a loader does not rebuild again unless the flag
        // is set anew.
        GameManager.control.loading = false;
    }
}
