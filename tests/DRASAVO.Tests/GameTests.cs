/*
 * Exercises the game end to end through Host, one xUnit test per behaviour. Each test scripts
 * input with Play, advances time with Frames or Until, and checks the state of
 * GameManager.control, the GUI, the active scene and the save file. Tests must not run in parallel
 * because they share static state: GameManager.control, Application.persistentDataPath,
 * Time.timeScale and the active scene. The constructor gives each test an empty data folder, so no
 * save file carries over from one test to the next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game as host/ builds and drives it, each test from a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static GameManager Game { get { return GameManager.control; } }
    static GameGuiManager Gui { get { return GameManager.control.guiManager; } }
    /// <summary>
    /// The save file sits under persistentDataPath, which the constructor replaces for every test,
    /// so a save only exists once the current test writes one.
    /// </summary>
    static string SavePath { get { return Application.persistentDataPath + "/Save.ken"; } }
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. The data path is
    /// set before Host.Start so that anything the game reads or writes from then on uses the new,
    /// empty folder.
    /// </summary>
    public GameTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Host.Start();
    }

    /// <summary>
    /// Hands each script line to Host.Step in order; what a line does is defined by Host.
    /// </summary>
    static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Step(line);
        }
    }

    /// <summary>
    /// A count of zero or less runs no frame.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    // Frames until done, for ten seconds at most.
    static void Until(System.Func<bool> done)
    {
        // done is checked before every frame, so a condition that is already true costs no frame.
        // Reaching the cap returns quietly and leaves the failure to the asserts that follow.
        for (int i = 0; i < 600 && !done(); i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Sets the transform directly, so the player moves instantly and not through physics.
    /// </summary>
    static void MovePlayer(float x, float y = 0)
    {
        Game.player.transform.position = new Vector3(x, y);
    }

    /// <summary>
    /// Seeds non-default stats first, so the asserts prove that New resets them: health 100, keys
    /// and ammo 0, reputation 1, an empty clip, x at 0.
    /// </summary>
    [Fact]
    public void NewGameResetsTheStatsAndStartsLevelOne()
    {
        Game.health = 5;
        Game.keys = 3;
        Game.ammo = 7;
        (Game.reputation, Game.ammoInClip) = (-4, 6);
        Play("New");
        Assert.Equal("LEVEL 1", Scene);
        Assert.Equal((100, 0, 0), (Game.health, Game.keys, Game.ammo));
        Assert.Equal((1, 0), (Game.reputation, Game.ammoInClip));
        Assert.Equal(0, Game.player.transform.position.x);
    }

    [Fact]
    public void SaveWritesThePlayerAndTheLevelLeavingOutWhatIsDestroyed()
    {
        Play("New", "right 1");
        Game.keys = 2;
        // Object.Destroy takes effect at the end of the frame, so one frame runs before Save;
        // without it the boss would still be written.
        Object.Destroy(Object.FindObjectOfType<Boss>().gameObject);
        Frames(1);
        Game.Save();
        ObjectList saved = JsonUtility.FromJson<ObjectList>(File.ReadAllText(SavePath));
        Assert.Equal(("LEVEL 1", 2, 100), (saved.player.scene, saved.player.keys, saved.player.health));
        Assert.Equal(Game.player.transform.position.x, saved.player.playerX);
        Assert.True(saved.player.playerX > 4);
        Assert.Equal(new[] { 1, 1, 0, 3, 1, 1 }, new[] { saved.items.Count, saved.enemies.Count, saved.bosses.Count, saved.doors.Count, saved.throwables.Count, saved.positions.Count });
    }

    /// <summary>
    /// With no save in the fresh folder, Load acts as New. The test then changes the level, saves,
    /// spoils the stats and reloads to check that each change comes back.
    /// </summary>
    [Fact]
    public void LoadStartsANewGameWithoutASaveAndOtherwiseRestoresIt()
    {
        Play("Load");
        Assert.Equal(("LEVEL 1", 100), (Scene, Game.health));
        Play("right 0.5", "e");
        MovePlayer(16);
        Frames(2);
        MovePlayer(30);
        Object.FindObjectOfType<PositionSaver>().transform.position = new Vector3(-7, 1);
        Object.FindObjectOfType<Enemy>().health = 30;
        Object.FindObjectsOfType<Door>()[2].locked = false;
        Game.keys = 3;
        Game.Save();
        // Read after Save, so the check compares against the health actually written, not an
        // assumed 100.
        int health = Game.health;

        (Game.health, Game.keys) = (1, 0);
        Play("MainMenu", "Load");
        Assert.Equal(("LEVEL 1", health, 3), (Scene, Game.health, Game.keys));
        Assert.Equal(30, Game.player.transform.position.x);
        Enemy enemy = Object.FindObjectOfType<Enemy>();
        Assert.Equal(30, enemy.health);
        Assert.Equal(1, enemy.transform.localScale.x);
        Assert.Single(Object.FindObjectsOfType<Item>());
        Assert.Single(Object.FindObjectsOfType<Boss>());
        Assert.Single(Object.FindObjectsOfType<Throwable>());
        Assert.Equal(new[] { true, false, false }, Object.FindObjectsOfType<Door>().Select(door => door.open));
        Assert.Equal(new[] { false, true, false }, Object.FindObjectsOfType<Door>().Select(door => door.locked));
        Assert.Equal(-7, Object.FindObjectOfType<PositionSaver>().transform.position.x);
    }

    /// <summary>
    /// Keys go 4 into the save, then to 0, so a reload is the only way back to 4. A fatal hit drops
    /// timeScale to 0.3, and two seconds later health 100, keys 4 and timeScale 1 show the save was
    /// reloaded.
    /// </summary>
    [Fact]
    public void DyingSlowsTimeThenLoadsTheLastSave()
    {
        Play("New");
        Game.keys = 4;
        Game.Save();
        Game.keys = 0;
        Game.player.GetComponent<Player2D>().Damage(100);
        Assert.Equal(0.3f, Time.timeScale);
        Play("x 2");
        Assert.Equal((100, 4, 1f), (Game.health, Game.keys, Time.timeScale));
    }

    /// <summary>
    /// Cancel pauses and hides the HUD, and a second Cancel resumes. With a note open, two Cancels
    /// leave the note shown and time stopped. Save writes the file and unpauses, and MainMenu sets
    /// the camera animator's Skip flag.
    /// </summary>
    [Fact]
    public void PauseMenuPausesKeepsAnOpenNoteSavesAndGoesBack()
    {
        Play("New", "Cancel");
        Assert.True(PauseMenuManager.pauseMenuManager.IsPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Gui.health.gameObject.activeSelf);
        Play("Cancel");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Gui.health.gameObject.activeSelf);
        Assert.False(Gui.note.activeSelf);

        Play("e", "Cancel", "Cancel");
        Assert.True(Gui.note.activeSelf);
        Assert.Equal(0, Time.timeScale);

        Play("CloseNote", "Cancel", "Save");
        Assert.True(File.Exists(SavePath));
        Assert.False(PauseMenuManager.pauseMenuManager.IsPaused);
        Play("MainMenu");
        Assert.Equal("MainMenu", Scene);
        Assert.True(Camera.main.GetComponent<Animator>().GetBool("Skip"));
    }

    /// <summary>
    /// Each effect starts off, one press turns it on, and its label reads the new state.
    /// </summary>
    [Fact]
    public void GraphicsMenuTogglesEachEffectAndItsText()
    {
        Play("Dithering", "Vignette", "Bloom");
        Assert.Equal((true, true, true), (Host.graphicsMenu.profile.dithering.enabled, Host.graphicsMenu.profile.vignette.enabled, Host.graphicsMenu.profile.bloom.enabled));
        Assert.Equal(new[] { "DITHERING: True", "VIGNETTE: True", "BLOOM: True" }, Host.graphicsMenu.text.Select(text => text.text));
    }

    /// <summary>
    /// At health 40 the bar fills to 0.4, green is 0.4 and red is 1 - 0.4 = 0.6. A frame runs after
    /// each change before the texts are read. Item 1 shows ammo 12 and clip 6, item 2 shows only
    /// healAmmo 3, and item 0 shows neither.
    /// </summary>
    [Fact]
    public void HudShowsHealthKeysAndTheAmmoOfTheItemHeld()
    {
        Play("New");
        (Game.health, Game.keys, Game.specialKeys, Game.ammo, Game.ammoInClip, Game.healAmmo) = (40, 2, 1, 12, 6, 3);
        Gui.UpdateItem(1);
        Frames(1);
        Assert.Equal(0.4f, Gui.health.fillAmount, 3);
        Assert.Equal(0.4f, Gui.health.color.g, 3);
        Assert.Equal(0.6f, Gui.health.color.r, 3);
        Assert.Equal(("x 2", "x 1"), (Gui.keysText.text, Gui.specialKeysText.text));
        Assert.Equal(("12", "6"), (Gui.ammoText.text, Gui.ammoInClipText.text));
        Gui.UpdateItem(2);
        Frames(1);
        Assert.Equal(("", "3"), (Gui.ammoText.text, Gui.ammoInClipText.text));
        Gui.UpdateItem(0);
        Frames(1);
        Assert.Equal(("", ""), (Gui.ammoText.text, Gui.ammoInClipText.text));
    }

    /// <summary>
    /// The note hides the keys text and stops time, and CloseNote restores both.
    /// </summary>
    [Fact]
    public void NoteOpensWithEAndStopsTimeUntilClosed()
    {
        Play("New", "e");
        Assert.Equal(("A note", "The doors need keys."), (Gui.noteTitleText.text, Gui.noteBodyText.text));
        Assert.True(Gui.note.activeSelf);
        Assert.False(Gui.keysText.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Play("CloseNote");
        Assert.False(Gui.note.activeSelf);
        Assert.True(Gui.keysText.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    /// <summary>
    /// Answer key 3 points at an empty slot, so nothing changes. Choosing 2 moves reputation from 1
    /// to -4, clears the answers and writes no save until the line finishes. Walking left back onto
    /// the trigger restarts the dialog and adds 1, giving -3.
    /// </summary>
    [Fact]
    public void DialogTalksOffersAnswersBranchesSavesAndRestartsOnItsTrigger()
    {
        Play("New");
        Assert.Equal("Hello.", Object.FindObjectOfType<SpeechBubble>().text.text);
        Assert.Equal(1, Game.reputation);
        Play("x 2");
        Assert.Equal("Who are you?", Object.FindObjectOfType<SpeechBubble>().text.text);
        Assert.Equal(new[] { "1. A friend", "2. Nobody", "", "" }, Gui.answers.Select(answer => answer.text));
        Play("3");
        Assert.Equal("2. Nobody", Gui.answers[1].text);
        Play("2");
        Assert.Equal("Go away.", Object.FindObjectOfType<SpeechBubble>().text.text);
        Assert.Equal(-4, Game.reputation);
        Assert.Equal("", Gui.answers[0].text);
        Assert.False(File.Exists(SavePath));
        Play("x 2");
        Assert.True(File.Exists(SavePath));
        Assert.Null(Object.FindObjectOfType<SpeechBubble>());

        Play("left 1");
        Assert.Equal("Hello.", Object.FindObjectOfType<SpeechBubble>().text.text);
        Assert.Equal(-3, Game.reputation);
    }

    /// <summary>
    /// A disabled door ignores e. An enabled one opens and turns off its collider. Door 1 opens
    /// only with a key, which it uses up (1 to 0), and the save then records 2 open doors. Door 2
    /// ignores a normal key and uses only the special one, so keys stay at 1 and special keys go
    /// from 1 to 0.
    /// </summary>
    [Fact]
    public void DoorsOpenUnlessLockedWithoutTheRightKeyOrDisabled()
    {
        Play("New");
        Door[] doors = Object.FindObjectsOfType<Door>();
        doors[0].disabled = true;
        Play("right 0.5", "e");
        Assert.False(doors[0].open);
        doors[0].disabled = false;
        Play("e");
        Assert.True(doors[0].open);
        Assert.False(doors[0].GetComponent<Collider2D>().enabled);

        MovePlayer(6);
        Play("e");
        Assert.False(doors[1].open);
        Game.keys = 1;
        Play("e");
        Assert.True(doors[1].open);
        Assert.Equal(0, Game.keys);
        Assert.Equal(2, JsonUtility.FromJson<ObjectList>(File.ReadAllText(SavePath)).doors.Count(door => door.open));

        MovePlayer(9);
        Game.keys = 1;
        Play("e");
        Assert.False(doors[2].open);
        Game.specialKeys = 1;
        Play("e");
        Assert.True(doors[2].open);
        Assert.Equal((1, 0), (Game.keys, Game.specialKeys));
    }

    /// <summary>
    /// Moving to x 12 while the bullet is past x 10 dodges it, so health stays 100. Back at x 7 the
    /// bullet lands for 10 (90). Staying 1.5 to the right of the enemy draws a melee hit (80) and
    /// turns it to face right.
    /// </summary>
    [Fact]
    public void EnemyTurnsToThePlayerHitsItFiresAtItAndDies()
    {
        Play("New", "x 2.5");
        Enemy enemy = Object.FindObjectOfType<Enemy>();
        MovePlayer(7);
        Until(() => Object.FindObjectOfType<EnemyBullet>() != null);
        Until(() => Object.FindObjectOfType<EnemyBullet>().transform.position.x < 10);
        MovePlayer(12);
        Frames(3);
        Assert.Equal(100, Game.health);
        MovePlayer(7);
        Until(() => Object.FindObjectOfType<EnemyBullet>() == null);
        Assert.Equal(90, Game.health);

        Until(() =>
        {
            MovePlayer(enemy.transform.position.x + 1.5f);
            return Game.health < 90;
        });
        Assert.Equal(1, enemy.transform.localScale.x);
        Assert.Equal(80, Game.health);

        // 20 damage leaves the bar at 0.3 and 30 more kills it. The dead enemy is no longer found
        // by FindObjectOfType, but its colliders and its first child's collider can still be read
        // and are disabled.
        enemy.Damage(20);
        Assert.Equal(0.3f, enemy.GetComponent<HealthBar>().healthDisplay, 3);
        enemy.Damage(30);
        Frames(1);
        Assert.Null(Object.FindObjectOfType<Enemy>());
        Assert.All(enemy.GetComponents<Collider2D>(), collider => Assert.False(collider.enabled));
        Assert.False(enemy.transform.GetChild(0).GetComponent<Collider2D>().enabled);
    }

    /// <summary>
    /// 30 damage leaves barrel 1 at 0.7. Barrel 0 then explodes: the player takes 20 (80), the
    /// enemy 100 (0) and barrel 1 takes 50 (70 to 20). The player, placed below the barrel, is
    /// pushed downward. The == null check uses Unity's test for a destroyed object. Barrel 1's own
    /// blast leaves the player at 80.
    /// </summary>
    [Fact]
    public void ExplosiveBarrelDamagesWhatIsAroundPushesItAndIsDestroyed()
    {
        Play("New");
        Destroyable[] barrels = Object.FindObjectsOfType<Destroyable>();
        barrels[1].Damage(30);
        Assert.Equal(0.7f, barrels[1].GetComponent<HealthBar>().healthDisplay, 3);

        MovePlayer(1, -11);
        Enemy enemy = Object.FindObjectOfType<Enemy>();
        enemy.transform.position = new Vector3(-1, -10);
        barrels[0].Damage(100);
        Frames(2);
        Assert.True(barrels[0] == null);
        Assert.Equal((80, 0, 20), (Game.health, enemy.health, barrels[1].health));
        Assert.True(Game.player.GetComponent<Rigidbody2D>().velocity.y < 0);

        barrels[1].Damage(20);
        Frames(1);
        Assert.True(barrels[1] == null);
        Assert.Equal(80, Game.health);
    }

    /// <summary>
    /// Clearing the clip and waiting about its length at 60 frames per second plus one frame (a 90
    /// s clip gives 5401 frames) checks that a new clip has been chosen.
    /// </summary>
    [Fact]
    public void MusicPlaysATrackAndTheNextWhenItEnds()
    {
        AudioSource music = MusicManager.music.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        float length = music.clip.length;
        music.clip = null;
        Frames((int)(length * 60) + 1);
        Assert.NotNull(music.clip);
    }

    [Fact]
    public void WalkingIntoTheExitLoadsTheNextLevel()
    {
        Play("New");
        MovePlayer(22);
        Play("right 1");
        Assert.Equal("LEVEL 2", Scene);
    }

    /// <summary>
    /// A mouse 216 pixels right of the 960 centre puts the cursor at world x 2. After 40 damage,
    /// the barrel's child sprite is 0.6 wide.
    /// </summary>
    [Fact]
    public void CursorFollowsTheMouseAndHealthBarsTheirValue()
    {
        Play("New");
        Input.mousePosition = new Vector3(960 + 216, 540);
        Destroyable barrel = Object.FindObjectOfType<Destroyable>();
        barrel.Damage(40);
        Frames(1);
        Assert.Equal(2, Object.FindObjectOfType<MousePos>().transform.position.x, 3);
        Assert.Equal(0.6f, barrel.transform.GetChild(0).GetComponent<SpriteRenderer>().size.x, 3);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Play("Quit");
        Assert.True(quit);
    }
}
