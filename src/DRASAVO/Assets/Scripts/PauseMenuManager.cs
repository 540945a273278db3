/*
 * Pauses and resumes the game on the Cancel button by freezing time, showing the pause menu and
 * hiding the listed objects. It also offers save and scene-change actions from the menu. A static
 * field holds the most recently awakened instance. Element 5 of the hide list is a note slot: if
 * it was open at pause time, it reappears on resume with time still frozen.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseMenuManager : MonoBehaviour
{
    public static PauseMenuManager pauseMenuManager;
    public bool IsPaused;
    /// <summary>
    /// Holds Time.time of the last toggle; a new pause waits until more than 0.01 s of scaled time
    /// has passed since then.
    /// </summary>
    float PauseDelay;
    public GameObject PauseMenu;
    public List<GameObject> disableOnPause = new List<GameObject>();

    bool noteOpen;

    void Awake()
    {
        pauseMenuManager = this;
        PauseDelay = Time.time;
    }

    public void Pause()
    {
        PauseMenu.SetActive(true);
        if(disableOnPause[5].activeInHierarchy)
        {
            noteOpen = true;
            Debug.Log("Paused While Note is Open");
        }
        for (int i = 0; i < disableOnPause.Count; i++)
        {
            disableOnPause[i].SetActive(false);
        }
        Debug.Log("Player has paused the game");
        IsPaused = true;
        Time.timeScale = 0;
    }

    public void UnPause()
    {
        Time.timeScale = 1.0f;
        IsPaused = false;
        PauseMenu.SetActive(false);
        if (!noteOpen)
        {
            for (int i = 0; i < disableOnPause.Count; i++)
            {
                disableOnPause[i].SetActive(true);
            }
            // Turning every listed object back on would also show the note slot, so it is hidden
            // again.
            disableOnPause[5].SetActive(false);
        }
        else
        {
            Debug.Log("UnPaused While Note is Open");
            disableOnPause[5].SetActive(true);
            // An open note keeps the game frozen even after the pause menu closes.
            Time.timeScale = 0;
        }
        noteOpen = false;
        Debug.Log("Player has unpaused the game");
    }

    public void MainMenu()
    {
        Time.timeScale = 1.0f;
        // The cursor is unlocked and shown so the main menu can be used with the mouse.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        GameManager.control.GoToScene("MainMenu");
    }

    void Update()
    {
        if (!IsPaused && Input.GetButtonDown("Cancel") && Time.time > (PauseDelay + 0.01f))
        {
            PauseDelay = Time.time;
            Pause();
        }
        else
        if (IsPaused && Input.GetButtonDown("Cancel"))
        {
            PauseDelay = Time.time;
            UnPause();
        }
        
    }

    public void Save()
    {
        Debug.Log("Started save from Pause Menu.");
        GameManager.control.Save();
        UnPause();
    }

    public void GoToScene(string scene)
    {
        GameManager.control.GoToScene(scene);
    }
}
