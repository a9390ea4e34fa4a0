/*
 * On a touch tap, loads the Menu scene and shows the loader unless showLoader is cleared in the
 * inspector.
 */
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public class AgainButton : MonoBehaviour {
        
        SceneManager.Scene _goTo;

        public bool showLoader = true;

        public void OnTouchTap(Vector2 p) {
            _goTo = SceneManager.Scene.Menu;
            SceneManager.Load(_goTo, showLoader);
        }
    }
}
