/*
 * Plays a tree of DialogBranch nodes as speech bubbles above the object, and lets the player
 * choose the next branch with keys 1 to 4. The Dialog coroutine shows each line of the current
 * branch. If that branch has children, it has GameGuiManager list them and waits until Update sets
 * pressed and selected. The chosen child then becomes current and the loop repeats, until a branch
 * with no children ends it and GameManager saves. StartDialog resets dialogNum, the index of the
 * shown line, before it starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DialogGenerator : MonoBehaviour
{
    public GameObject speechBubblePrefab;
    [HideInInspector]
    public int dialogNum;
    public DialogBranch dialog;
    GameObject speechBubble;

    public bool useTrigger;
    bool pressed;
    public Vector3 offset = new Vector3(0.5f, 4f, 0f);
    public bool talkOnStart = true;

    DialogBranch currentDialog;

    int selected;

    Coroutine dialogRoutine;

    private void Start()
    {
        currentDialog = dialog;
        if(talkOnStart)
        {
            StartDialog();
        }
    }

    public void StartDialog()
    {
        dialogNum = 0;
        dialogRoutine = StartCoroutine(Dialog());
    }

    public void StopDialog()
    {
        if (dialogRoutine != null)
        {
            StopCoroutine(dialogRoutine);
        }
        Destroy(speechBubble);
    }

    private void Update()
    {
        // A key counts only when the current branch has at least that many children, so selected
        // always indexes a branch that exists.
        if (Input.GetKeyDown("1") && (currentDialog.branches.Count >= 1))
        {
            selected = 0;
            pressed = true;
        }
        else if (Input.GetKeyDown("2") && (currentDialog.branches.Count >= 2))
        {
            selected = 1;
            pressed = true;
        }
        else if (Input.GetKeyDown("3") && (currentDialog.branches.Count >= 3))
        {
            selected = 2;
            pressed = true;
        }
        else if (Input.GetKeyDown("4") && (currentDialog.branches.Count >= 4))
        {
            selected = 3;
            pressed = true;
        }
    }

    public IEnumerator Dialog()
    {
        // Every run starts again from the root branch.
        currentDialog = dialog;

        bool talk = true;

        while (talk)
        {
            currentDialog.onTalk.Invoke();
            // Reputation is added each time a branch is entered, including again when the dialog
            // restarts.
            GameManager.control.reputation += currentDialog.rep;
            for (int i = dialogNum; i < currentDialog.dialog.Count; i++)
            {
                dialogNum = i;
                speechBubble = Instantiate(speechBubblePrefab, transform.position + offset, transform.rotation, transform);
                TMPro.TextMeshProUGUI text = speechBubble.GetComponent<SpeechBubble>().text;
                text.text = currentDialog.dialog[i];
                if (i != (currentDialog.dialog.Count - 1))
                {
                    // Display time grows with length: a 30-character line stays 6 seconds before
                    // its bubble is removed.
                    yield return new WaitForSeconds(0.2f * currentDialog.dialog[i].Length);
                    Destroy(speechBubble);
                }
                else
                {
                    // The last line is not removed here. With answers pending, it waits 0.1 s per
                    // character before the answers appear, and its bubble is destroyed after the
                    // choice.
                    if (currentDialog.branches.Count > 0)
                    {
                        yield return new WaitForSeconds(0.1f * currentDialog.dialog[i].Length);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.2f * currentDialog.dialog[i].Length);
                    }


                }
                // Keys pressed while lines play are thrown away, so only a press made once the
                // answers are listed picks a branch.
                pressed = false;
            }

            if (currentDialog.branches.Count > 0)
            {
                List<string> names = new List<string>();
                foreach(DialogBranch branch in currentDialog.branches)
                {
                    names.Add(branch.answer);
                }

                GameManager.control.guiManager.OpenDialogAnswers(names);
                yield return new WaitUntil(() => pressed == true);

                currentDialog = currentDialog.branches[selected];
                dialogNum = 0;
                GameManager.control.guiManager.CloseDialogAnswers();
                pressed = false;
            }
            else
            {
                talk = false;
            }

            Destroy(speechBubble);
        }
        Debug.Log("Started save from end of dialog");
        GameManager.control.Save();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (useTrigger && collision.tag == "Player")
        {
            // StopDialog runs first so that two Dialog coroutines never run at the same time.
            StopDialog();
            StartDialog();
        }
    }
}

/// <summary>
/// A dialog node: answer is the option text that leads here, dialog holds its lines, rep is added
/// to reputation and onTalk is invoked on entry, and branches are the possible next nodes.
/// </summary>
[System.Serializable]
public class DialogBranch
{
    public string answer;
    [Multiline]
    public List<string> dialog;
    public List<DialogBranch> branches;
    public int rep;
    public UnityEvent onTalk;
}
