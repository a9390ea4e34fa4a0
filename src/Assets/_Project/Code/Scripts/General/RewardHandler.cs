/*
 * On Start, launches a coroutine that waits 1.5 seconds of scaled game time and then finishes with
 * no further effect.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets._Project.Code.Scripts.General
{
    public class RewardHandler : MonoBehaviour
    {
        void Awake()
        {
        }

        void Start()
        {
            StartCoroutine(StartRewardSequence());
        }

        IEnumerator StartRewardSequence()
        {
            yield return new WaitForSeconds(1.5f);
        }
    }
}
