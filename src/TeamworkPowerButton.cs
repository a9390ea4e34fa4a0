/*
 * Forwards a touch on a hero button to the matching TeamworkPower selection after playing its
 * sound.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class TeamworkPowerButton : MonoBehaviour {

	/// <summary>
	/// This enum is separate from Global.Hero; each value maps to one Select method.
	/// </summary>
	public enum Hero
	{
		Catboy = 0,
		Owlette = 1,
		Gekko = 2
	}

	public Hero hero;

	public AudioMetaData audioOnTouch;

	void OnTouchDown(Vector2 pos)
	{
		SoundWrp.instance.Play(audioOnTouch, volMul: 0.3f);
		
		switch(hero)
		{
		case Hero.Catboy:
			TeamworkPower.instance.Select_Catboy();
			break;
		case Hero.Owlette:
			TeamworkPower.instance.Select_Owlette();
			break;
		case Hero.Gekko:
			TeamworkPower.instance.Select_Gekko();
			break;
		}
	}
}
