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

    void OnEnable() {
        if (TeamworkPower.instance != null)
        {
            if (TeamworkPower.instance.originalHero == Global.Hero.Catboy) elements[0].SetActive(true);
            if (TeamworkPower.instance.originalHero == Global.Hero.Owlette) elements[1].SetActive(true);
            if (TeamworkPower.instance.originalHero == Global.Hero.Gekko) elements[2].SetActive(true);
        } else
        {
            if (Global.hero == Global.Hero.Catboy) elements[0].SetActive(true);
            if (Global.hero == Global.Hero.Owlette) elements[1].SetActive(true);
            if (Global.hero == Global.Hero.Gekko) elements[2].SetActive(true);
        }
    }

    static System.Random randomV = new System.Random();
}
