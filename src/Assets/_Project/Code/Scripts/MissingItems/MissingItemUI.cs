/*
 * One missing-item tile that shows the found or unfound view from the item's status and picks the
 * matching clip. Status is refreshed on enable, after the first frame, and when the tile becomes
 * visible. A click pulses the tile and plays the clip through SoundWrp, and _inProgress blocks
 * further clicks until that callback runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.Utils;


namespace Assets._Project.Code.Scripts.MissingItems
{
	public class MissingItemUI : MonoBehaviour, IPointerClickHandler
	{

		public MissingItem item;
		public GameObject found;
		public GameObject unfound;
		public AudioMetaData audioFound;
		public AudioMetaData audioNotFound;
		
		AudioMetaData _toUse;
		bool _inProgress;
		bool _tweenDone;
		bool _voDone;

        void OnEnable()
        {
            init();
        }

        IEnumerator Start()
		{
            yield return new WaitForEndOfFrame();
            yield return new WaitForFixedUpdate();
			init();
            yield return new WaitForSeconds(1);
            Canvas.ForceUpdateCanvases();
        }

		void OnBecameVisible() {
            init();
		}

        void init()
        {
            item.GetFoundStatus();

            found.SetActive(item.found);
            unfound.SetActive(!item.found);

            _toUse = item.found ? audioFound : audioNotFound;
        }


		#region CLICK

		public void OnPointerClick(PointerEventData eventData)
		{
			clicked();
		}

		private void clicked()
		{


			// Taps are ignored when the chosen clip has no AudioClip.
			if( _toUse.clip != null && !_inProgress )
			{
				UITween.pulse( gameObject, delegate{});
				_inProgress = true;
				SoundWrp.instance.Play( _toUse, delegate{  _inProgress = false;}, 0.3f );

			}

		}

		#endregion
	}
}
