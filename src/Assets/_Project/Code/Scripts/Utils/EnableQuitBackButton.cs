/*
 * Toggles a quit modal with the Escape key. If no object named modalQuit exists, it clears the
 * global elements and spawns the modal. Otherwise it only clears them.
 */
using Assets._Project.Code.Scripts.App.Managers.GlobalElement;
using UnityEngine;
namespace Assets._Project.Code.Scripts.Utils {
    public class EnableQuitBackButton : MonoBehaviour {

        private bool _enabled;

        void Start () {
            _enabled = true;
        }
        
        void Update () {
            if (Input.GetKeyDown(KeyCode.Escape) && _enabled) {
                if(GameObject.Find("modalQuit") == null && GameObject.Find("modalQuit(Clone)") == null) {
                    GlobalElementManager.Instance.despawnAll();
                    var go = GlobalElementManager.Instance.Spawn(GlobalElementManager.Element.QuitModal);
                    // Renaming the spawned modal lets the Find check above detect it on the next
                    // key press.
                    go.name = "modalQuit";
                    if (GameObject.Find("Main Camera") != null) {
                        go.transform.SetParent(GameObject.Find("Main Camera").transform);
                        // The modal is placed at local z 50 under Main Camera, in front of that
                        // camera, but only when such an object exists.
                        go.transform.localPosition = new Vector3(0,0, 50);
                    }
                } else GlobalElementManager.Instance.despawnAll();
            }
        }
    }
}
