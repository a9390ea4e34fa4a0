/*
 * Controls the menu scene. It registers the first instance, starts the missing-items indicator in
 * its static state, and switches to the animated icon and the found effect when new items were
 * collected. playIntros asks the SoundWrp on the same object for a random intro, taken from the
 * new-sticker set when hasStickers is true.
 */
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.App.Managers;


namespace Assets._Project.Code.Scripts.Menu
{
    public class Manager : MonoBehaviour
    {

        public static Manager instance;
        private SoundWrp _soundWrp;

        public GameObject missingItemsFoundEffect;
        public GameObject missingItemsIconStatic;
        public GameObject missingItemsIconAnimated;



        void Awake()
        {

            if (instance == null)
            {
                instance = this;
            }
            // The SoundWrp component must sit on this GameObject, because playIntros uses it.
            _soundWrp = GetComponent<SoundWrp>();

            missingItemsFoundEffect.SetActive(false);
            missingItemsIconStatic.SetActive(true);
            missingItemsIconAnimated.SetActive(false);
        }

        void Start()
        {
            if (PlayerStats.NewMissingItemsCollected)
            {
                missingItemsFoundEffect.SetActive(true);
                missingItemsIconStatic.SetActive(false);
                missingItemsIconAnimated.SetActive(true);
            }
        }




        public void playIntros(bool hasStickers)
        {
            if (hasStickers)
            {
                _soundWrp.PlayRandom(_soundWrp.introsWithNewSticker, null, 0.3f);
            }
            else
            {
                _soundWrp.PlayRandom(_soundWrp.intros, null, 0.3f);
            }
        }


    }
}
