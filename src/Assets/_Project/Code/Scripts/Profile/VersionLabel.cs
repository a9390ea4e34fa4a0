/*
 * Writes the build version, prefixed with "v", into the Text component on the same GameObject when
 * it starts.
 */
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Project.Code.Scripts.Profile {
    public class VersionLabel : MonoBehaviour {

        void Start () {
            var text = GetComponent<Text>();
            
            text.text = "v" + EnvironmentManager.BuildVersion();
        }

    }
}
