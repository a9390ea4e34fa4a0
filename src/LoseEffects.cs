/*
 * Shows a lose overlay and hides a set of objects, with Awake starting with the overlay hidden.
 * Passing false only hides the overlay; it does not re-show the hideOnLose objects.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.GamePlaySound;

public class LoseEffects: MonoBehaviour
{
    public static LoseEffects instance;
    public BlurOptimized blur;
    public GameObject overlay;
    public GameObject[] hideOnLose;

    void Awake()
    {
        instance = this;
        EnableLoseEffects(false);
    }

    public void EnableLoseEffects(bool v)
    {
        overlay.SetActive(v);

        if (v)
        {
            GOUtils.set(hideOnLose, false);
        }
    }
}
