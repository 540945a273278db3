/*
 * Carries only the reference to the bubble's text, which the host's status line reads.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    public TMPro.TextMeshProUGUI text;
}
