/*
 * Grown-ups gate that shows a random addition or subtraction sum with a number pad, and opens an
 * external page only when the typed answer matches. Each enable creates a new sum. A wrong answer
 * plays a wobble tween that shifts the panel sideways and snaps it back when the tween completes.
 * Back and the cancel overlay close the dialog after a button pulse and raise Closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets._Project.Code.Scripts.Utils.Profile;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.Utils.MonsterTween;

namespace Assets._Project.Code.Scripts.Profile.GrownUps
{
	public class ProfileGrownUpsDialog : MonoBehaviour
	{
		public SoundWrp snd;
		public RectTransform panel;
		public Text text;

		public Text output;

		public Button backButton;
		public Button cancelOverlay;

		public int numbersMin;
		public int numbersMax;
		public int minAnswer;

		public TweenInstance tween;
		public float wobbleFactor;
		
		public event Action Closed;

		List<ProfileGrownUpsNumberPadButton> numberButtons;

		bool subtract;
		int x, y, answer;

		void Awake()
		{
            Debug.Log("Dialog started!");
			backButton.onClick.AddListener(Close);
			cancelOverlay.onClick.AddListener(Close);

			numberButtons = new List<ProfileGrownUpsNumberPadButton>(11);
			numberButtons.AddRange(gameObject.GetComponentsInChildren<ProfileGrownUpsNumberPadButton>(true));

			for(var i = 0; i < numberButtons.Count; ++i)
			{
				numberButtons[i].Triggered += OnNumberPad;
			}

			// The resting position is captured once here, so the wobble always offsets from this
			// point and returns to it.
			var panelPos = panel.position;
			
			tween.Updated += t => 
			{
				panel.position = panelPos + Vector3.right * wobbleFactor * t;
			};
			
			tween.Completed += () => 
			{
				panel.position = panelPos;
			};

			output.text = string.Empty;

			GenerateSum();
		}

		void OnEnable()
		{
			GenerateSum();
		}

		void GenerateSum()
		{
			// Integer Random.Range excludes numbersMax, so the operands run from numbersMin to
			// numbersMax-1.
			x = UnityEngine.Random.Range(numbersMin, numbersMax);
			y = UnityEngine.Random.Range(numbersMin, numbersMax);
			subtract = UnityEngine.Random.value > 0.5f;

			if(subtract) 
			{ 
				var tmp = x;

				// Putting the larger operand first keeps a difference from going negative; for
				// example, x=3 and y=7 become 7 - 3 = 4.
				x = Mathf.Max(x, y);
				y = Mathf.Min(y, tmp);
			}


			answer = subtract ? x - y : x + y;

			// Sums below minAnswer are redrawn by recursion until one qualifies, so the operand
			// range must be able to reach minAnswer.
			if(answer < minAnswer)
			{
				GenerateSum();
			}
			else
			{
				text.text = x.ToString() + (subtract ? " - " : " + ") + y.ToString();
			}
		}

		public void Open()
		{
			TrackingEvents.Track(Track.TITLE_SCREEN_GROWNUPS, string.Empty);
			gameObject.SetActive(true);
		}

		void Close()
		{
			snd.PlayButton();
			UITween.pulseReverse( backButton.gameObject, delegate
			{
				Closed.Dispatch();
				gameObject.SetActive(false);
			} );
		}

		void OnNumberPad(ProfileGrownUpsNumberPadButton buttonTrigger)
		{
			snd.PlayButton();
			UITween.pulseReverse( buttonTrigger.gameObject, delegate{} );
			
			switch(buttonTrigger.value)
			{
			case ProfileGrownUpsNumberPadButton.Values.Enter:
					OnEndEdit(output.text);
				break;
			case ProfileGrownUpsNumberPadButton.Values.Cancel:
				var str = output.text;

				if(str.Length > 0)
				{
					str = str.Substring(0, str.Length - 1);
					output.text = str;
				}
				break;
			default:
				// Digit values equal their enum ordinals, so the cast gives the digit; input is
				// capped at two digits.
				if(output.text.Length < 2)
				{
					output.text += ((int)buttonTrigger.value).ToString();
				}
				break;
			}
		}

		void OnEndEdit(string str)
		{
			if(Validate(str))
			{
				gameObject.SetActive(false);
				Application.OpenURL("http://privacy.example/grown-ups/privacy-policy");
			}
			else
			{
				tween.Play(false);
			}
		}

		bool Validate(string str)
		{
			var parseResult = 0;

			// Empty or non-numeric input fails the parse and counts as a wrong answer.
			if(int.TryParse(str, out parseResult) && answer == parseResult)
			{
				return true; 
			}

			return false;
		}
	}

	public class ProfileGrownUpsNumberPadButton : Assets._Project.Code.Scripts.Utils.Profile.ButtonTrigger<ProfileGrownUpsNumberPadButton>
	{
		public enum Values
		{
			Zero,
			One,
			Two,
			Three,
			Four,
			Five,
			Six,
			Seven,
			Eight,
			Nine,
			Cancel,
			Enter
		}
		
		public Values value;
	}
}
