/*
 * Wraps an AudioMetaData value in a ScriptableObject asset and converts to it implicitly, so the
 * asset can be passed wherever AudioMetaData is expected.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers {
    [System.Serializable]
    public class AudioMetaDataSO : ScriptableObject {
        public AudioMetaData data;

        public override string ToString() {
            return data.ToString();
        }

        [Pure]
        [NotNull]
        public static implicit operator AudioMetaData([NotNull] AudioMetaDataSO so) {
            return so.data;
        }
    }
}
