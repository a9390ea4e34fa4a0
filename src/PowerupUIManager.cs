/*
 * Shows the powerup bar of the chosen hero and drives both that bar and a global bar. Start hides
 * all three hero bars and shows the one matching Global.hero. It then drains the global bar from
 * full to 0.2 over 1 second. Later calls switch between the normal and full visuals and empty or
 * fill the selected bar.
 */
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;
using UnityEngine.UI;

using UnityStandardAssets.ImageEffects;

public class PowerupUIManager: MonoBehaviour
{
    public static PowerupUIManager instance;

    public PowerupUIItem Catboy;
    public PowerupUIItem Owlette;
    public PowerupUIItem Gekko;
    public PowerupUIItem selected;
    public PowerupUIItem globalBar;
    [Header("-----------")]
    public GameObject normal;
    public GameObject full;

    private void Awake()
    {
        if (instance == null) instance = this;

        GOUtils.set(Catboy.gameObject, false);
        GOUtils.set(Owlette.gameObject, false);
        GOUtils.set(Gekko.gameObject, false);
    }

    private void Start()
    {
        GOUtils.set(Catboy.gameObject, false);
        GOUtils.set(Owlette.gameObject, false);
        GOUtils.set(Gekko.gameObject, false);

        // A hero other than these three leaves selected at its inspector value.
        switch(Global.hero)
        {
            case Global.Hero.Catboy:
                selected = Catboy;
                break;
            case Global.Hero.Owlette:
                selected = Owlette;
                break;
            case Global.Hero.Gekko:
                selected = Gekko;
                break;
        }

        GOUtils.set(selected.gameObject, true);

        globalBar.Full();
        globalBar.Empty(1, isNormal: true);

        Activate(0);
    }

    public void Activate(int count)
    {
        globalBar.Activate(count);
    }

    public void SetEmpty(float totalTime)
    {
        // Tweens the hero bar down to 0.235, because isNormal defaults to false.
        if (selected) selected.Empty(totalTime);
    }

    public void SetNormal()
    {
        if (selected) selected.Empty();
        GOUtils.set(normal, true);
        GOUtils.set(full, false);
    }

    public void SetFull()
    {
        if (selected) selected.Full();
        GOUtils.set(normal, false);
        GOUtils.set(full, true);
    }
}
