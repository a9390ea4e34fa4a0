/*
 * Controls the missing-items screen. It clears the new-items flag on wake, then after a physics
 * step moves every not-found item to the end of its parent, tracks the screen visit, and forces a
 * canvas refresh after the frame ends.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Assets._Project.Code.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets._Project.Code.Scripts.App.Managers;



namespace Assets._Project.Code.Scripts.MissingItems
{
	public class Manager : MonoBehaviour
	{
		
		public static Manager instance;
        public List<MissingItemUI> items = new List<MissingItemUI>();
        private SoundWrp _soundWrp;

        void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
            _soundWrp = GetComponent<SoundWrp>();
            PlayerStats.NewMissingItemsCollected = false;
        }

		IEnumerator Start()
		{
            yield return new WaitForFixedUpdate();
			SortList();
			TrackingEvents.Track(Track.MISSING_ITEM_BUTTON_CLICKED, "On Missing Items screen");
            yield return new WaitForEndOfFrame();
            yield return new WaitForFixedUpdate();
            Canvas.ForceUpdateCanvases();
        }

		void SortList()
		{
			MissingItemUI[] notFound = items.Where(x => !x.item.found).ToArray();
			foreach(MissingItemUI i in notFound)
			{
                // Moving each unfound item to the last sibling keeps their relative order and
                // leaves found items first in layout order.
                i.transform.SetAsLastSibling();
			}
		}

        
    }
}
