/*
 * Drives an Image fill bar for powerup progress, tweening or snapping its fillAmount between a 0.2
 * floor and 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets._Project.Code.Scripts.Utils;

public class PowerupUIItem: MonoBehaviour
{
    public Image bar;

    const float minFill = 0.2f;
	const float minFillPowerbar = 0.235f;
	const float maxFill = 1;
    const float fillRange = 0.8f;

    public void Activate(int count)
    {
        if (count > 0)
        {
            // Progress maps into 0.2–1: 3 of 6 collected gives 0.5 × 0.8 + 0.2 = 0.6. The float
            // cast avoids integer division, and the tween lasts the active player's MoveSpeed
            // seconds.
            LeanTween.value(gameObject, bar.fillAmount, ((PlayerStats.PowerupsCollected / (float)PlayerStats.MaxPowerupsToCollect) * fillRange) + minFill, Global.ActivePlayer.MoveSpeed).setEase(LeanTweenType.easeOutSine).setOnUpdate((float v) =>
            {
                bar.fillAmount = v;
            });
        }
        else
        {
            Empty();
        }
    }

	public void Empty(float totalTime, bool isNormal = false)
    {
        // Tweens down to 0.2 when isNormal is set, otherwise to 0.235.
        LeanTween.value(gameObject, bar.fillAmount, isNormal ? minFill : minFillPowerbar, totalTime).setEase(LeanTweenType.easeOutSine).setOnUpdate((float v) =>
        {
            bar.fillAmount = v;
        });
    }

    public void Full()
    {
        bar.fillAmount = maxFill;
    }

    public void Empty()
    {
		bar.fillAmount = minFill;
    }
}
