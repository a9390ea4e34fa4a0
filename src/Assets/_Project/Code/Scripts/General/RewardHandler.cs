using Assets._Project.Code.Scripts.GamePlaySound;
using GameData;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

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
