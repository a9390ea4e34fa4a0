/*
 * Awake hides every element, and each time this component is enabled it activates the element
 * returned by the PickRandom extension.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrileMex
{
    public class RandomGO : MonoBehaviour
    {
        public List<GameObject> elements;

        private static   System.Random randomV = new System.Random();

        void Awake()
        {
            foreach (var element in elements)
            {
                element.SetActive(false);
            }
        }

        private void OnEnable()
        {
            elements.PickRandom().SetActive(true);
        }
    }
}
