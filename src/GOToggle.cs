/*
 * Every time this object is enabled, sets each listed GameObject's active state to enableGO.
 */
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;

public class GOToggle : MonoBehaviour {

    public bool enableGO;
    public System.Collections.Generic.List<GameObject> itemsOnEnable = new System.Collections.Generic.List<GameObject>();

    void OnEnable()
    {
        foreach (GameObject go in itemsOnEnable) go.SetActive(enableGO);
    }
}
