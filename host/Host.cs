// Does the Unity engine's part for DRASAVO, and no more: builds the scenes from the game's own classes
// (scenes are engine data; the art is blank placeholders) and feeds them keys and clicks read from
// standard input, one line a step. See the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// These layers go on colliders, and the masks are built from them as 1 &lt;&lt; layer, so 8, 9
    /// and 10 give 256, 512 and 1024.
    /// </summary>
    public const int PlayerLayer = 8;
    public const int EnemyLayer = 9;
    public const int PropLayer = 10;

    // Scene objects that the status line and the menu clicks reach.
    public static GraphicsMenuManager graphicsMenu;
    /// <summary>
    /// This is the root of the level's NPC. Status prints the text of a SpeechBubble on each of its
    /// children, so every child must carry one.
    /// </summary>
    public static Transform npc;

    /// <summary>
    /// Prints one status line at the start and one after each input line. It stops at the end of
    /// input or once Application.quitting has been raised. Only in the first case does it call Quit
    /// itself, so quitting also fires when input simply runs out.
    /// </summary>
    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Start();
        Console.WriteLine(Status());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Step(line);
            Console.WriteLine(Status());
        }
        if (!quit)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Scenes are registered in build order: MainMenu 0, LEVEL 1 1, LEVEL 2 2. LoadScene only marks
    /// the scene pending, so the empty step's 30 frames build the menu at the end of the first
    /// frame and wake its scripts in the second.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("LEVEL 1", () => Level("LEVEL 2"));
        Engine.AddScene("LEVEL 2", () => Level("MainMenu"));
        SceneManager.LoadScene("MainMenu");
        Step("");
    }

    // Words are keys and buttons (e, 1 to 4, Cancel), held directions (left, right) and clicks on the
    // menus' buttons; a last word that is a number, after another word, is the step's length in seconds.
    public static void Step(string line)
    {
        List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        // Without a length, a step runs 0.5 s, that is 30 frames.
        float seconds = 0.5f;
        // Only a last word after at least one other word is read as a length, in the invariant
        // culture. So "right e 1.5" holds right and presses e for 90 frames, while a lone "2"
        // stays the key 2.
        if (words.Count > 1 && float.TryParse(words[words.Count - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float last))
        {
            seconds = last;
            words.RemoveAt(words.Count - 1);
        }
        // Where runs lazily, so clicks and presses are handled in the order written. A click acts
        // at once, before any frame of the step.
        foreach (string word in words.Where(word => !Click(word)))
        {
            if (word == "left" || word == "right")
            {
                // The axis stays held through every frame of the step; if both directions are
                // given, the later word wins.
                Input.axes["Horizontal"] = word == "left" ? -1 : 1;
            }
            else
            {
                // The engine empties pressed at the end of every frame, so a key is down only in
                // the step's first frame, however long the step is.
                Input.pressed.Add(word);
            }
        }
        // A zero or negative length runs no frame. Its presses then stay queued for the next
        // step's first frame, but its axes are dropped.
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            Engine.Frame();
        }
        // Directions are released after the step, so each one lasts for a single input line.
        Input.axes.Clear();
    }

    // A button clicks only where its menu is in the scene.
    static bool Click(string button)
    {
        // New, Load and Quit reach GameManager.control directly, while the other buttons first
        // check that their menu exists.
        GameManager game = GameManager.control;
        PauseMenuManager pause = PauseMenuManager.pauseMenuManager;
        switch (button)
        {
            case "New": game.New(); return true;
            case "Load": game.Load(); return true;
            case "Quit": game.Quit(); return true;
            case "Save": if (pause != null) pause.Save(); return true;
            case "MainMenu": if (pause != null) pause.MainMenu(); return true;
            case "CloseNote": if (game.guiManager != null) game.guiManager.CloseNote(); return true;
            case "Dithering":
            case "Vignette":
            case "Bloom": if (graphicsMenu != null) graphicsMenu.ChangeValue(button); return true;
        }
        // Every name listed above counts as a click even where its menu is missing, so it never
        // falls through to be pressed as a key.
        return false;
    }

    /// <summary>
    /// Gives the scene name, health and reputation, then the graphics menu's three texts when that
    /// menu exists. The HUD part follows only where a level has built a GameGuiManager.
    /// </summary>
    public static string Status()
    {
        GameManager game = GameManager.control;
        GameGuiManager gui = game.guiManager;
        string status = "[" + SceneManager.GetActiveScene().name + "] health " + game.health + ", reputation " + game.reputation;
        if (graphicsMenu != null)
        {
            status += ", " + string.Join(", ", graphicsMenu.text.Select(text => text.text));
        }
        if (gui != null)
        {
            // Coordinates print with one decimal in the invariant culture, so 13 prints as 13.0 in
            // every locale.
            Vector3 position = game.player.transform.position;
            status += ", ammo '" + gui.ammoText.text + "' '" + gui.ammoInClipText.text + "', keys '" + gui.keysText.text + "', special keys '" + gui.specialKeysText.text
                + "', player at " + position.x.ToString("0.0", CultureInfo.InvariantCulture) + " " + position.y.ToString("0.0", CultureInfo.InvariantCulture)
                + (PauseMenuManager.pauseMenuManager.IsPaused ? ", paused" : "") + (gui.note.activeSelf ? ", note '" + gui.noteTitleText.text + "'" : "")
                + ", answers '" + string.Join(" ", gui.answers.Select(answer => answer.text).Where(text => text != "")) + "'"
                + ", doors " + string.Join(" ", game.doors.Where(door => door != null).Select(door => door.open ? "open" : "shut"));
            // The pause manager and the npc used here are both built by Level together with the
            // HUD, so having a gui means they exist.
            for (int i = 0; i < npc.childCount; i++)
            {
                status += ", bubble '" + npc.GetChild(i).GetComponent<SpeechBubble>().text.text + "'";
            }
        }
        return status;
    }

    /// <summary>
    /// x and y are offsets from the parent's position, or world coordinates when there is no
    /// parent. For example, Place("Shot", -1, 2, enemy) on an enemy at 14, 0 lands at 13, 2.
    /// </summary>
    static GameObject Place(string name, float x, float y, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = (parent == null ? new Vector3() : parent.position) + new Vector3(x, y);
        gameObject.transform.SetParent(parent);
        return gameObject;
    }

    static T Make<T>(string name, float x = 0, float y = 0, Transform parent = null) where T : Component
    {
        return Place(name, x, y, parent).AddComponent<T>();
    }

    /// <summary>
    /// Sets the layer of the whole object, not just of the collider; without a layer argument it
    /// becomes 0.
    /// </summary>
    static CircleCollider2D Collider(Component component, float radius, bool isTrigger = false, int layer = 0)
    {
        CircleCollider2D collider = component.gameObject.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = isTrigger;
        component.gameObject.layer = layer;
        return collider;
    }

    static List<Sprite> Sprites(int count)
    {
        return Enumerable.Range(0, count).Select(i => new Sprite()).ToList();
    }

    /// <summary>
    /// Clips carry only a length in seconds: Clips(3, 4) gives two tracks, of 3 s and 4 s.
    /// </summary>
    static List<AudioClip> Clips(params float[] lengths)
    {
        return lengths.Select(length => new AudioClip { length = length }).ToList();
    }

    static TextMeshProUGUI Text(string name, Transform parent)
    {
        return Make<TextMeshProUGUI>(name, 0, 0, parent);
    }

    /// <summary>
    /// Each call makes a new prefab, so every barrel and enemy gets its own health bar template.
    /// </summary>
    static GameObject HealthBarPrefab()
    {
        return Engine.Prefab(Make<SpriteRenderer>("Health Bar").gameObject);
    }

    static void MainCamera()
    {
        // The MainCamera tag is what lets Camera.main find this camera.
        Camera camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.gameObject.AddComponent<Animator>();
    }

    static void MainMenu()
    {
        MainCamera();
        // The GameManager and its prefab lists are built only in the menu scene. The prefabs are
        // outside the scene, so they get no Awake, Start or Update and survive later scene loads.
        GameManager game = Make<GameManager>("GameManager");
        game.itemPrefabs = new List<GameObject> { Engine.Prefab(MakeItem(null, 0)) };
        game.enemyPrefabs = new List<GameObject> { Engine.Prefab(MakeEnemy(null, 0)) };
        game.bossPrefabs = new List<GameObject> { Engine.Prefab(Make<Boss>("Boss").gameObject) };
        game.throwablePrefabs = new List<GameObject> { Engine.Prefab(Make<Throwable>("Bottle").gameObject) };

        GameObject music = Make<AudioSource>("MusicManager").gameObject;
        music.AddComponent<MusicManager>().tracks = Clips(3, 4);

        // It is also kept in a static field so that Status and the graphics clicks can reach it,
        // and Status prints its texts in this order.
        graphicsMenu = Make<GraphicsMenuManager>("Graphics Menu");
        graphicsMenu.profile = new PostProcessingProfile();
        graphicsMenu.text = new List<TextMeshProUGUI> { Text("Dithering", graphicsMenu.transform), Text("Vignette", graphicsMenu.transform), Text("Bloom", graphicsMenu.transform) };
    }

    static void Level(string nextLevel)
    {
        MainCamera();
        Make<MousePos>("Cursor").multiplier = 1;

        Player2D player = Make<Player2D>("Player");
        player.tag = "Player";
        // The player's circle has radius 1.5 and sits 1 unit above its origin, on the layer that
        // the enemy masks look for.
        Collider(player, 1.5f, false, PlayerLayer).offset = new Vector2(0, 1);

        GameGuiManager gui = Make<GameGuiManager>("HUD");
        Transform hud = gui.transform;
        gui.health = Make<Image>("Health", 0, 0, hud);
        gui.ammoText = Text("Ammo", hud);
        gui.ammoInClipText = Text("Ammo In Clip", hud);
        gui.keysText = Text("Keys", hud);
        gui.specialKeysText = Text("Special Keys", hud);
        gui.item = Make<Image>("Item", 0, 0, hud);
        gui.itemSprites = Sprites(3);
        gui.note = Place("Note", 0, 0, hud);
        Make<Image>("Paper", 0, 0, gui.note.transform);
        gui.noteTitleText = Text("Title", gui.note.transform);
        gui.noteBodyText = Text("Body", gui.note.transform);
        gui.note.SetActive(false);
        gui.noteSprites = Sprites(1);
        // Four answer lines, Answer 1 to Answer 4; Status prints only those that have text.
        gui.answers = Enumerable.Range(1, 4).Select(i => Text("Answer " + i, hud)).ToList();
        gui.hideOnNoteOpen = new List<GameObject> { gui.health.gameObject, gui.ammoText.gameObject, gui.ammoInClipText.gameObject, gui.keysText.gameObject, gui.specialKeysText.gameObject, gui.item.gameObject };

        PauseMenuManager pause = Make<PauseMenuManager>("Pause Menu Manager");
        pause.PauseMenu = Place("Pause Menu", 0, 0);
        pause.PauseMenu.SetActive(false);
        // This copies the HUD list and inserts the note at 5. The order becomes health, ammo, ammo
        // in clip, keys, special keys, note, item, while hideOnNoteOpen itself stays without the
        // note.
        pause.disableOnPause = new List<GameObject>(gui.hideOnNoteOpen);
        pause.disableOnPause.Insert(5, gui.note);

        // Unity starts the ObjectLoader before the EnvironmentLoader: it is made first.
        Transform objects = Make<ObjectLoader>("Objects").transform;
        // Doors stand at x 3, 6 and 9: one unlocked, one locked, and one locked and special.
        MakeDoor(objects, 3, false, false);
        MakeDoor(objects, 6, true, false);
        MakeDoor(objects, 9, true, true);
        Make<PositionSaver>("Crate", -6, 0, objects);

        Transform environment = Make<EnvironmentLoader>("Environment").transform;
        MakeItem(environment, 4);
        MakeEnemy(environment, 14);
        // The boss stands at x 40 with 200 health, beyond the exit at 25.
        Make<Boss>("Boss", 40, 0, environment).health = 200;
        Make<Throwable>("Bottle", -8, 0, environment);

        // The NPC stands at x -5 with a trigger of radius 2, and its transform goes into npc for
        // Status.
        DialogGenerator dialog = Make<DialogGenerator>("NPC", -5, 0);
        npc = dialog.transform;
        Collider(dialog, 2, true);
        dialog.useTrigger = true;
        SpeechBubble bubble = Make<SpeechBubble>("Speech Bubble");
        bubble.text = Text("Text", bubble.transform);
        // The bubble is flagged as a prefab right after it is made, before any frame runs, so it
        // never wakes as a scene object.
        dialog.speechBubblePrefab = Engine.Prefab(bubble.gameObject);
        // The NPC says two lines, then offers two answers. "A friend" (rep 5) leads to "Good." and
        // a single answer, "Bye"; "Nobody" (rep -5) leads to "Go away.". The opening carries rep
        // 1.
        dialog.dialog = new DialogBranch
        {
            dialog = new List<string> { "Hello.", "Who are you?" },
            rep = 1,
            branches = new List<DialogBranch>
            {
                new DialogBranch
                {
                    answer = "A friend",
                    dialog = new List<string> { "Good." },
                    rep = 5,
                    branches = new List<DialogBranch> { new DialogBranch { answer = "Bye", dialog = new List<string> { "Bye." } } },
                },
                new DialogBranch { answer = "Nobody", dialog = new List<string> { "Go away." }, rep = -5 },
            },
        };

        // This is a trigger of radius 0.5; when e is pressed within reach, Player2D passes its
        // title and body to OpenNote.
        Note note = Make<Note>("Note", -1.5f, 0);
        Collider(note, 0.5f, true);
        note.title = "A note";
        note.body = "The doors need keys.";

        // The exit at x 25 carries nextLevel: LEVEL 1 leads to LEVEL 2, and LEVEL 2 back to
        // MainMenu.
        Collider(Make<NextLevel>("Exit", 25, 0), 1, true).GetComponent<NextLevel>().level = nextLevel;

        // Barrels, below the walk: an explosive one beside a plain one.
        GameObject explosion = Engine.Prefab(Place("Explosion", 0, 0));
        Destroyable barrel = MakeBarrel(0);
        barrel.explosive = true;
        barrel.instantiatePrefab = explosion;
        // The mask 256 | 512 | 1024 = 1792 takes in the player, enemies and props, the plain
        // barrel included.
        barrel.layerMask = 1 << PlayerLayer | 1 << EnemyLayer | 1 << PropLayer;
        barrel.onDestroy = new UnityEvent();
        // onDestroy is wired to this barrel's own Explode; the plain barrel at x 2 gets no event.
        barrel.onDestroy.AddListener(barrel.Explode);
        MakeBarrel(2);
    }

    static Destroyable MakeBarrel(float x)
    {
        Destroyable barrel = Make<Destroyable>("Barrel", x, -10);
        barrel.health = 100;
        barrel.GetComponent<HealthBar>().healthPrefab = HealthBarPrefab();
        Collider(barrel, 0.5f, false, PropLayer);
        return barrel;
    }

    static void MakeDoor(Transform parent, float x, bool locked, bool special)
    {
        Door door = Make<SpriteRenderer>("Door", x, 0, parent).gameObject.AddComponent<Door>();
        door.locked = locked;
        door.special = special;
        door.dark = Place("Dark", 0, 0, door.transform);
        door.sprites = Sprites(3);
        door.sounds = Clips(1, 1, 1);
        Collider(door, 1);
        Interactable interactable = door.gameObject.AddComponent<Interactable>();
        interactable.onInteract = new UnityEvent();
        // When e is pressed, Player2D invokes onInteract for every Interactable within its reach
        // of 1.5, and that calls door.Open.
        interactable.onInteract.AddListener(door.Open);
    }

    static GameObject MakeItem(Transform parent, float x)
    {
        Item item = Make<SpriteRenderer>("Pistol", x, 0, parent).gameObject.AddComponent<Item>();
        item.name = "Pistol";
        item.sprites = Sprites(1);
        return item.gameObject;
    }

    // Faces left; sees and hits the player, melee and with bullets.
    static GameObject MakeEnemy(Transform parent, float x)
    {
        Enemy enemy = Make<Enemy>("Enemy", x, 0, parent);
        enemy.transform.localScale = new Vector3(-1, 1, 1);
        // Drag 5 slows the enemy down, and the frozen Y keeps it on its line.
        enemy.GetComponent<Rigidbody2D>().drag = 5;
        enemy.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionY;
        Collider(enemy, 1, false, EnemyLayer);
        // A second collider goes on a Hitbox child one unit up, also on the enemy layer. Collider
        // accepts any component, here the child's Transform.
        Collider(Place("Hitbox", 0, 1, enemy.transform).transform, 1, false, EnemyLayer);
        // The shot point is 1 left and 2 up from the enemy, in front of it because it faces left.
        enemy.shot = Place("Shot", -1, 2, enemy.transform).transform;
        enemy.GetComponent<HealthBar>().healthPrefab = HealthBarPrefab();
        enemy.detectionRange = 8;
        // Both masks hold only the player layer, 256.
        enemy.layerMask = 1 << PlayerLayer;
        enemy.coverMask = 1 << PlayerLayer;
        enemy.damage = 10;
        enemy.attacks = new List<EnemyAttack>
        {
            new EnemyAttack { name = "Bite", type = Enemy.AttackType.Melee, delayAmount = 1, damage = 1 },
            new EnemyAttack { name = "Spit", type = Enemy.AttackType.Projectile, delayAmount = 2, damage = 1, speed = 10 },
        };
        EnemyBullet bullet = Make<EnemyBullet>("Bullet");
        bullet.gameObject.AddComponent<Rigidbody2D>();
        bullet.gameObject.AddComponent<Animator>();
        bullet.layerMask = 1 << PlayerLayer;
        // The bullet becomes a prefab before any frame runs, so it never wakes as a scene object.
        enemy.bulletPrefab = Engine.Prefab(bullet.gameObject);
        return enemy.gameObject;
    }
}
