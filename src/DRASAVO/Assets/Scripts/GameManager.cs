/*
 * Keeps one game state object alive across scene loads and converts it to a JSON save file and
 * back. Scene objects register themselves in the lists here; Item does so in Start. Save clears
 * each record list in lists, calls Save on every registered object that still exists, copies the
 * player fields and writes lists to disk. Load reads that file back, copies the player fields out
 * and opens the saved scene, or falls back to New when no file exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Other scripts reach the single instance through GameManager.control; Awake sets it to the
    /// first instance and destroys any later one.
    /// </summary>
    public static GameManager control;

    public GameObject player;
    public GameGuiManager guiManager;
    public EnvironmentLoader environmentLoader;
    public ObjectLoader objectLoader;

    /// <summary>
    /// New and Load set this field, but Save reads the player's live transform instead of it.
    /// </summary>
    public Vector3 playerPos;
    public int reputation;
    public int health;
    public int ammo;
    public int ammoInClip;
    public int healAmmo;
    public bool hasCandle;
    public bool hasGun;
    public bool hasMedkit;
    public bool hasBat;
    public int keys;
    public int specialKeys;

    public int bossesKilled;

    /// <summary>
    /// Save fills this save record and writes it to disk, and Load replaces it with the file's
    /// contents.
    /// </summary>
    public ObjectList lists;
    public List<GameObject> itemPrefabs;
    public List<GameObject> enemyPrefabs;
    public List<GameObject> bossPrefabs;
    public List<GameObject> throwablePrefabs;
    /// <summary>
    /// These registration lists live on the persistent manager, so entries for destroyed scene
    /// objects stay in them until Save prunes them.
    /// </summary>
    public List<Enemy> enemies;
    public List<Item> items;
    public List<Boss> bosses;
    public List<Door> doors;
    public List<PositionSaver> objects;
    public List<Throwable> throwables;
    
    /// <summary>
    /// Load sets this to true, and New sets it back to false, which also happens when Load finds no
    /// file.
    /// </summary>
    public bool loading;
    /// <summary>
    /// Any scene change made through this class sets this flag, and OnLevelWasLoaded reads it when
    /// scene 0 loads.
    /// </summary>
    public bool skipMenuAnimation;

    void Awake()
    {
        // DontDestroyOnLoad keeps the first instance through scene changes, and any other instance
        // destroys its own GameObject so only one copy holds the state.
        if (control == null)
        {
            control = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Resets every player field to starting values (100 health, nothing carried, position at the
    /// origin) and loads LEVEL 1 without touching the save file.
    /// </summary>
    public void New()
    {
        skipMenuAnimation = true;

        loading = false;
        bossesKilled = 0;
        reputation = 0;
        health = 100;
        keys = 0;
        specialKeys = 0;
        ammo = 0;
        ammoInClip = 0;
        healAmmo = 0;
        hasCandle = false;
        hasGun = false;
        hasMedkit = false;
        hasBat = false;
        playerPos = new Vector3(0, 0, 0);

        GoToScene("LEVEL 1");
    }

    public void Save()
    {
        //Item Data
        lists.items.Clear();
        // Each block has just cleared its record list so repeated saves do not pile up duplicates,
        // and now walks the registered objects.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                items[i].Save();
            }
            else
            {
                // A destroyed Unity object compares equal to null, so it is removed here and i
                // steps back to recheck the slot. For example, with three entries and index 1
                // destroyed, the old index 2 is visited next at index 1.
                items.Remove(items[i]);
                i--;
            }
        }
        Debug.Log("Saved Item Data");

        //Enemy Data
        lists.enemies.Clear();
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null)
            {
                enemies[i].Save();
            }
            else
            {
                enemies.Remove(enemies[i]);
                i--;
            }
        }
        Debug.Log("Saved Enemy Data");

        //Boss Data
        lists.bosses.Clear();
        for (int i = 0; i < bosses.Count; i++)
        {
            if (bosses[i] != null)
            {
                bosses[i].Save();
            }
            else
            {
                bosses.Remove(bosses[i]);
                i--;
            }
        }
        Debug.Log("Saved Boss Data");

        //Doors Data
        lists.doors.Clear();
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i] != null)
            {
                doors[i].Save();
            }
            else
            {
                doors.Remove(doors[i]);
                i--;
            }
        }
        Debug.Log("Saved Door Data");

        //Throwable Data
        lists.throwables.Clear();
        for (int i = 0; i < throwables.Count; i++)
        {
            if (throwables[i] != null)
            {
                throwables[i].Save();
            }
            else
            {
                throwables.Remove(throwables[i]);
                i--;
            }
        }
        Debug.Log("Saved Throwable Data");

        //Position Data
        lists.positions.Clear();
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                objects[i].Save();
            }
            else
            {
                objects.Remove(objects[i]);
                i--;
            }
        }
        Debug.Log("Saved Extra Position Data");

        //Player Data
        lists.player.reputation = reputation;
        lists.player.bossesKilled = bossesKilled;
        lists.player.health = health;
        // The position comes from the player's transform, so it is where the player stands at the
        // moment of saving.
        lists.player.playerX = player.transform.position.x;
        lists.player.playerY = player.transform.position.y;
        lists.player.playerZ = player.transform.position.z;
        lists.player.ammo = ammo;
        lists.player.ammoInClip = ammoInClip;
        lists.player.healAmmo = healAmmo;
        lists.player.hasCandle = hasCandle;
        lists.player.hasGun = hasGun;
        lists.player.hasMedkit = hasMedkit;
        lists.player.hasBat = hasBat;
        lists.player.keys = keys;
        // The active scene's name is stored so Load can reopen that same scene.
        lists.player.scene = SceneManager.GetActiveScene().name;
        lists.player.specialKeys = specialKeys;
        // After this, JsonUtility serializes the whole of lists, and the text overwrites Save.ken
        // under persistentDataPath.
        Debug.Log("Saved Player Data");

        //Writing Data To File
        File.WriteAllText(Application.persistentDataPath + "/Save.ken", JsonUtility.ToJson(lists));

        Debug.Log("Finished Saving Data");
    }

    /// <summary>
    /// Both the menu and the Die coroutine can reach this method. It sets loading before the file
    /// check, so a missing file still passes through New, which clears it again.
    /// </summary>
    public void Load()
    {
        loading = true;
        skipMenuAnimation = true;
        if (File.Exists(Application.persistentDataPath + "/Save.ken"))
        {
            string saved = File.ReadAllText(Application.persistentDataPath + "/Save.ken");
            ObjectList loadedData = JsonUtility.FromJson<ObjectList>(saved);
            lists = loadedData;

            //Player Data
            reputation = loadedData.player.reputation;
            bossesKilled = loadedData.player.bossesKilled;
            health = loadedData.player.health;
            keys = loadedData.player.keys;
            specialKeys = loadedData.player.specialKeys;
            ammo = loadedData.player.ammo;
            ammoInClip = loadedData.player.ammoInClip;
            healAmmo = loadedData.player.healAmmo;
            hasCandle = loadedData.player.hasCandle;
            hasGun = loadedData.player.hasGun;
            hasMedkit = loadedData.player.hasMedkit;
            hasBat = loadedData.player.hasBat;
            // Only playerPos is rebuilt here from the three stored floats; the player object
            // itself is not moved by this method.
            playerPos = new Vector3(loadedData.player.playerX, loadedData.player.playerY, loadedData.player.playerZ);
            Debug.Log("Loaded last saved game");
            GoToScene(loadedData.player.scene);
        }
        else
        {
            New();
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Every scene change in this class goes through here, so timeScale returns to 1 after the slow
    /// motion that Die sets.
    /// </summary>
    public void GoToScene(string scene)
    {
        skipMenuAnimation = true;
        Time.timeScale = 1;
        Debug.Log("Going to scene: " + scene);
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Unity calls this after a scene loads, with level as the build index, so it acts only on
    /// scene 0 once skipMenuAnimation has been set.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (level == 0 && skipMenuAnimation)
        {
            Camera.main.GetComponent<Animator>().SetBool("Skip", true);
        }
    }

    /// <summary>
    /// Must be run with StartCoroutine. WaitForSeconds counts scaled time, so at timeScale 0.3 the
    /// 0.5 second wait lasts about 1.7 real seconds before the save is reloaded.
    /// </summary>
    public IEnumerator Die()
    {
        Time.timeScale = 0.3f;
        yield return new WaitForSeconds(0.5f);
        Load();
    }
}

/// <summary>
/// Holds the player fields as stored in the save; position is kept as three floats, and scene holds
/// the name of the active scene.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public int reputation;
    public int health;
    public float playerX;
    public float playerY;
    public float playerZ;  
    public int keys;
    public int specialKeys;
    public int ammo;
    public int ammoInClip;
    public int healAmmo;
    public bool hasCandle;
    public bool hasGun;
    public bool hasMedkit;
    public bool hasBat;
    public int bossesKilled;
    public string scene;
}

/// <summary>
/// Item.Save fills this record: position, rotation as quaternion x, y, z and w, plus the item's id
/// and name.
/// </summary>
[System.Serializable]
public class ItemData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
    public string name;
}

/// <summary>
/// Enemy record with position, quaternion rotation, health and id.
/// </summary>
[System.Serializable]
public class EnemyData
{
    public float dirX;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int health;
    public int id;
}

[System.Serializable]
public class BossData
{
    public float dirX;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int health;
    public int id;
}

/// <summary>
/// Door record holding open, locked, disabled and special flags alongside index and id.
/// </summary>
[System.Serializable]
public class DoorData
{
    public int index;
    public bool open;
    public bool locked;
    public bool disabled;
    public bool special;
    public int id;
}

[System.Serializable]
public class ThrowableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
}

[System.Serializable]
public class PositionData
{
    public int index;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
}

/// <summary>
/// The root object JsonUtility writes to Save.ken: one list per record kind plus the player record.
/// </summary>
[System.Serializable]
public class ObjectList
{
    public List<EnemyData> enemies;
    public List<BossData> bosses;
    public List<ItemData> items;
    public List<DoorData> doors;
    public List<ThrowableData> throwables;
    public List<PositionData> positions;
    public PlayerData player;
}
