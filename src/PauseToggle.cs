/*
 * A pause or resume button: a tap plays a click and, 0.2 real seconds later, opens or closes the
 * pause menu according to pause.
 */
using UnityEngine;
using System.Collections;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.GamePlaySound;

public class PauseToggle: MonoBehaviour
{
    public Animator anim;
    private bool fired;

    public bool pause = true;

    public void OnTouchTap(Vector2 pos)
    {
        tapped();
    }

    public void tapped()
    {
        SoundWrp.instance.PlayClick();

        // A resume button restores time at once. The wait below uses real time, so it also elapses
        // while timeScale is 0.
        if (!pause)
        {
            Time.timeScale = 1;
        }

        StartCoroutine(delayed());
    }

    IEnumerator delayed()
    {
        yield return new WaitForSecondsRealtime(0.2f);

        PauseMenu.instance.EnablePauseMenu(pause);
    }

    public void OnTouchDown(Vector2 pos)
    {
        if (anim != null)
        {
            SoundWrp.instance.PlayClick();
            anim.SetTrigger("pulse");
        }
        else
        {
            UITween.pulseQuick(gameObject, () =>
            {
            });
        }
    }
}
