/*
 * Plays the villain-appear sound the first time the villain drops below the camera's top edge.
 * After that, it asks VillainManager to despawn it once it rises above that edge again.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;
using Assets._Project.Code.Scripts.App.Managers;

public class Villain : MonoBehaviour
{
    public Animator anim;
    public FloorTileItem TileMover;
    public CameraControl camControl;

    public AudioMetaData onRunAudio;

    bool _wasInView;

    void OnEnable()
    {
        // Reset on each enable, so every spawn plays the appear sound once.
        _wasInView = false;
    }

    void Update()
    {
        if(!_wasInView)
        {
            if(transform.position.y < camControl.TopInView.y)
            {
                _wasInView = true;
                SoundWrp.instance.PlayVillainAppear();
            }
        }
        else if(_wasInView)
        {
            if(transform.position.y > camControl.TopInView.y)
            {
                VillainManager.instance.DespawnVillain();
            }
        }
    }

    public void SetSurprise()
    {
        SoundWrp.instance.Play(onRunAudio);
        anim.SetTrigger("surprise");
    }

    public void SetRun()
    {
        anim.SetTrigger("moving");
    }

}
