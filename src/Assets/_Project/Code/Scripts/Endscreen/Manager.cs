/*
 * Builds the end screen entirely in Awake. It shows the chosen hero's character object, falling
 * back to Catboy for other values, and fills four texts from PlayerStats. It turns on the
 * highscore effects when the run's values equal or exceed the stored highscores, and sends a
 * PLAYER_LOST tracking event. instance keeps the first Manager created; later ones still run the
 * full setup.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets._Project.Code.Scripts.Utils;
namespace Assets._Project.Code.Scripts.Endscreen
{
	public class Manager : MonoBehaviour {

		public static Manager instance;

		private SoundWrp _soundWrp;

		public GameObject charCatboy;
		public GameObject charOwlette;
		public GameObject charGekko;

		public Text txtMissingItemsFound;
		public Text txtTotalMissingItems;
		public Text txtDistanceRan;
		public Text txtDistanceHighscore;
		public GameObject newHighScoreEffect;
		public GameObject newMissingItemHighScoreEffect;

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			_soundWrp = GetComponent<SoundWrp>();

			// Both effects are hidden first, so only the checks below can turn them on.
			newHighScoreEffect.SetActive(false);
			newMissingItemHighScoreEffect.SetActive(false);

			SetChar();
			SetStats();
			CheckForNewHighScore();
			CheckForNewMissingHighScore();
			TrackingEvents.Track (Track.PLAYER_LOST);
		}

		private void SetStats(){
			txtMissingItemsFound.text = PlayerStats.MissingItemsCollectedTotal.ToString();
			// txtTotalMissingItems shows the missing-items highscore.
			txtTotalMissingItems.text = PlayerStats.MissingItemsHighscore.ToString();
			txtDistanceRan.text = PlayerStats.PathCount.ToString();
			txtDistanceHighscore.text = PlayerStats.PathCountHighscore.ToString();
		}

		private void SetChar(){
			// All three characters are hidden first, so exactly one ends up visible.
			GOUtils.set (charCatboy, false);
			GOUtils.set (charOwlette, false);
			GOUtils.set (charGekko, false);
			switch (Global.hero)
			{
				case Global.Hero.Catboy:
					GOUtils.set (charCatboy, true);
					break;
				case Global.Hero.Owlette:
					GOUtils.set (charOwlette, true);
					break;
				case Global.Hero.Gekko:
					GOUtils.set (charGekko, true);
					break;
				default:
					GOUtils.set (charCatboy, true);
					break;
			}
		}

		private void CheckForNewHighScore(){
			// Uses >=, so a run equal to the stored highscore also shows the effect. Example:
			// PathCount 50 with highscore 50 turns it on.
			if(PlayerStats.PathCount >= PlayerStats.PathCountHighscore){
				newHighScoreEffect.SetActive(true);
			}
		}

		private void CheckForNewMissingHighScore(){
			// Same equal-or-greater rule as CheckForNewHighScore, applied to missing items.
			if(PlayerStats.MissingItemsCollectedTotal >= PlayerStats.MissingItemsHighscore){
				newMissingItemHighScoreEffect.SetActive (true);
			}
		}
	}
}
