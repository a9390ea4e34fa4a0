/*
 * Help button: a tap plays a click, restores normal time scale, and after a quick pulse closes the
 * pause menu and turns on first-time gameplay. A touch-down plays a click and fires the animator's
 * pulse trigger.
 */
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.GamePlaySound;

public class HelpMenuToggle: MonoBehaviour
{
    public static HelpMenuToggle instance;
    public Animator anim;

    private void Awake()
    {
        instance = this;
    }

    public void EnableToggle()
    {
        SoundWrp.instance.PlayClick();

        Time.timeScale = 1;
        UITween.pulseQuick(gameObject, () =>
        {
            PauseMenu.instance.EnablePauseMenu(false);
            FTGameplay.instance.EnableFirstTime(true);
        });
    }
    public void OnTouchTap(Vector2 pos)
    {
        EnableToggle();
    }

    public void OnTouchDown(Vector2 pos)
    {
        SoundWrp.instance.PlayClick();
        anim.SetTrigger("pulse");
    }
}
