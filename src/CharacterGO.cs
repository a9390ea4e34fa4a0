/*
 * Shows only the child GameObject that matches the current hero. It uses TeamworkPower's
 * originalHero when that instance exists and Global.hero otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterGO : MonoBehaviour {
	[Header("0-Catboy | 1-Owlette | 2-Gekko")]
	public List<GameObject> elements;

	void Awake () {
		foreach(GameObject element in elements){
		element.SetActive(false);
		}
	}

    /// <summary>
    /// Needs at least three elements in the Header's order. Each one is set to its comparison
    /// result, so a hero outside those three leaves all of them hidden.
    /// </summary>
    void OnEnable() {
        if (TeamworkPower.instance != null)
        {
            elements[0].SetActive(TeamworkPower.instance.originalHero == Global.Hero.Catboy);
            elements[1].SetActive(TeamworkPower.instance.originalHero == Global.Hero.Owlette);
            elements[2].SetActive(TeamworkPower.instance.originalHero == Global.Hero.Gekko);
        } else
        {
            elements[0].SetActive(Global.hero == Global.Hero.Catboy);
            elements[1].SetActive(Global.hero == Global.Hero.Owlette);
            elements[2].SetActive(Global.hero == Global.Hero.Gekko);
        }
    }

    static System.Random randomV = new System.Random();
}
