/*
 * Toggles three post-processing effects on a shared profile and shows each one's on/off state in a
 * label. Start fills the labels, and ChangeValue flips the single effect named by its argument.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;

public class GraphicsMenuManager : MonoBehaviour
{
    public PostProcessingProfile profile;
    /// <summary>
    /// Index 0 labels dithering, 1 vignette and 2 bloom, so the list needs at least three entries.
    /// </summary>
    public List<TextMeshProUGUI> text = new List<TextMeshProUGUI>();
    void Start()
    {
        text[0].text = "DITHERING: " + profile.dithering.enabled;
        text[1].text = "VIGNETTE: " + profile.vignette.enabled;
        text[2].text = "BLOOM: " + profile.bloom.enabled;
    }

    public void ChangeValue(string graphic)
    {
        // Only these three exact names do anything; any other string changes nothing.
        if (graphic == "Dithering")
        {
            profile.dithering.enabled = !profile.dithering.enabled;
            text[0].text = "DITHERING: " + profile.dithering.enabled;
        }
        else if(graphic == "Vignette")
        {
            profile.vignette.enabled = !profile.vignette.enabled;
            text[1].text = "VIGNETTE: " + profile.vignette.enabled;
        }
        else if(graphic == "Bloom")
        {
            profile.bloom.enabled = !profile.bloom.enabled;
            text[2].text = "BLOOM: " + profile.bloom.enabled;
        }
    }
}
