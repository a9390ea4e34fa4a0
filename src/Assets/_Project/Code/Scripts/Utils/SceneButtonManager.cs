/*
 * Holds one IN_PROGRESS flag shared by all SceneButtons so only one scene transition starts at a
 * time; it is cleared on reset and after every scene load, and later copies destroy themselves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Project.Code.Scripts.Utils {
	public class SceneButtonManager : MonoBehaviour {

		public static SceneButtonManager instance;

		public bool IN_PROGRESS;

		void Awake(){
			if(instance == null){
				instance = this;
				reset();
			}else{
				DestroyImmediate(gameObject);
			}
		}

		void OnEnable()
		{
			SceneManager.sceneLoaded += levelLoaded;
		}
		
		void OnDisable()
		{
			SceneManager.sceneLoaded -= levelLoaded;
		}
		
		void levelLoaded(Scene scene, LoadSceneMode mode)
		{
			reset();
		}

		public void reset(){
			IN_PROGRESS = false;
		}

	}
}
