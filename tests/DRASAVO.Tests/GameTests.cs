using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    [Fact]
    public void SaveThenLoadGivesBackWhatWasSaved()
    {
        Engine.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Engine.AddScene("MainMenu", () => { });
        Engine.AddScene("LEVEL 1", () => new GameObject("Player").AddComponent<Player2D>());
        new GameObject("GameManager").AddComponent<GameManager>();
        Engine.Frame();
        GameManager.control.New();
        Engine.Frame();
        Engine.Frame();
        GameManager.control.player.transform.position = new Vector3(3, 1, 0);
        GameManager.control.keys = 2;
        GameManager.control.Save();

        GameManager.control.keys = 0;
        GameManager.control.health = 10;
        GameManager.control.player.transform.position = new Vector3(9, 9, 0);
        GameManager.control.Load();
        Engine.Frame();
        Engine.Frame();

        Assert.True(File.Exists(Application.persistentDataPath + "/Save.ken"));
        Assert.Equal("LEVEL 1", SceneManager.GetActiveScene().name);
        Assert.Equal(2, GameManager.control.keys);
        Assert.Equal(100, GameManager.control.health);
        Assert.Equal(3, GameManager.control.player.transform.position.x);
    }
}
