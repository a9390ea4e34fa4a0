/*
 * Starts the Facebook SDK during boot and, once it is initialized, logs an app activation. If the
 * SDK is already initialized, the callback runs at once. Initialize does not wait for FB.Init to
 * finish, so boot moves on before the callback runs.
 */
using Facebook.Unity;
using System.Collections;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers {
    public class FacebookManager : QuareLio.Singleton<FacebookManager>, IManager {

        public IEnumerator Initialize() {
            if(FB.IsInitialized == false) {
                FB.Init(InitCallback, null);
            } else {
                InitCallback();
            }

            yield return null;
        }

        private void InitCallback() {
            if(FB.IsInitialized) {
                FB.ActivateApp();
                Debug.Log("[FacebookManager] Initialized the Facebook SDK");
            } else {
                Debug.Log("[FacebookManager] Failed to Initialize the Facebook SDK");
            }
        }
    }
}
