/*
 * Copies order and sortingLayerName onto the attached Renderer on Awake, also in the editor; call
 * apply after changing them at runtime, and it does nothing without a Renderer.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    [ExecuteInEditMode]
    public class SetRenderOrder : MonoBehaviour {

        public int order;
        private Renderer _mesh;
        public string sortingLayerName = "Default";

        void Awake() {
            _mesh = GetComponent<Renderer>();
            apply();
        }

        public void apply() {
            if (_mesh != null) {
                _mesh.sortingOrder = order;
                _mesh.sortingLayerName = sortingLayerName;
            }
        }

    }
}
