/*
 * Drives the HUD and registers itself as GameManager.control.guiManager on Start. Each frame,
 * Update refreshes the ammo, key and health displays from GameManager.control. UpdateItem decides
 * which ammo view applies for the held item. OpenNote and CloseNote show a note while pausing
 * time, and OpenDialogAnswers fills numbered answer labels for DialogGenerator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameGuiManager : MonoBehaviour
{
    public List<Sprite> noteSprites;
    public List<Sprite> itemSprites;

    public Image health;
    public TextMeshProUGUI ammoText;
    public TextMeshProUGUI ammoInClipText;
    public TextMeshProUGUI keysText;
    public TextMeshProUGUI specialKeysText;

    public GameObject note;
    public TextMeshProUGUI noteTitleText;
    public TextMeshProUGUI noteBodyText;
    public List<GameObject> hideOnNoteOpen;

    public List<TextMeshProUGUI> answers;

    public Image item;

    bool medkit;
    bool showAmmo;

    private void Start()
    {
        GameManager.control.guiManager = this;    
    }

    public void UpdateItem(int id)
    {
        item.color = Color.white;
        // id also indexes itemSprites, so it must be a valid index there.
        item.sprite = itemSprites[id];

        //FORMAT
        //0: Melee
        //1: Pistol
        //2: Medkit
        if (id == 1)
        {
            medkit = false;
            showAmmo = true;
        }
        else if (id == 2)
        {
            medkit = true;
            showAmmo = true;
        }
        else
        {
            medkit = false;   
            showAmmo = false;
        }

    }

    void UpdateAmmo()
    {
        if (showAmmo)
        {
            if (medkit)
            {
                // In medkit mode the heal count appears in the clip field and the other ammo field
                // is blanked.
                ammoInClipText.text = GameManager.control.healAmmo.ToString();
                ammoText.text = "";
            }
            else
            {
                ammoText.text = GameManager.control.ammo.ToString();
                ammoInClipText.text = GameManager.control.ammoInClip.ToString();
            }
        }
        else
        {
            ammoInClipText.text = "";
            ammoText.text = "";
        }
    }

    void UpdateKeys()
    {
        keysText.text = ("x " + GameManager.control.keys);
        specialKeysText.text = ("x " + GameManager.control.specialKeys);
    }

    void UpdateHealth()
    {
        // Health from 0 to 100 sets fill and colour: 75 gives a fill of 0.75, green 0.75 and red
        // 0.25.
        health.fillAmount = GameManager.control.health * 0.01f;
        Color col = health.color;
        col.g = GameManager.control.health * 0.01f;
        col.r = 1 - (GameManager.control.health * 0.01f);
        health.color = col;
    }

    public void OpenNote(string title, string body, int id)
    {
        note.transform.GetChild(0).GetComponent<Image>().sprite = noteSprites[id];
        noteTitleText.text = title;
        noteBodyText.text = body;
        note.SetActive(true);

        for (int i = 0; i < hideOnNoteOpen.Count; i++)
        {
            hideOnNoteOpen[i].SetActive(false);
        }
        Debug.Log("Opened Note");

        // A time scale of 0 pauses physics and timed waits until CloseNote sets it back to 1;
        // Update still runs, so the HUD keeps refreshing.
        Time.timeScale = 0;
    }

    public void CloseNote()
    {
        Time.timeScale = 1;
        note.SetActive(false);

        for (int i = 0; i < hideOnNoteOpen.Count; i++)
        {
            hideOnNoteOpen[i].SetActive(true);
        }

        Debug.Log("Closed Note");
    }

    public void OpenDialogAnswers(List<string> names)
    {
        for (int i = 0; i < names.Count; i++)
        {
            // Labels are numbered from 1 to match the keys DialogGenerator reads. answers must
            // hold at least names.Count labels.
            answers[i].text = ((i + 1) + ". " + names[i]);
        }
    }

    public void CloseDialogAnswers()
    {
        // Every label is cleared, however many were filled.
        foreach(TextMeshProUGUI answer in answers)
        {
            answer.text = "";
        }
    }

    private void Update()
    {
        UpdateAmmo();
        UpdateKeys();
        UpdateHealth();
    }
}
