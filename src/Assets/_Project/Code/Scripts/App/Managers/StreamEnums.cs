using UnityEngine;
#if UNITY_ANDROID
using UnityEngine.Video;
#endif
namespace Assets._Project.Code.Scripts.App.Managers
{
    public enum StreamQuality
    {
        HD,
        SD
    }

    public enum StreamScaleMode
    {
        AspectFill,
        AspectFit,
        Fill,
        NativeFit
    }

    public enum StreamingVideo
    {
        Generic_Intro,
        Intro,
        Intro_Environment_Autumn,
        Intro_Environment_Winter,
        Intro_PickWithPeppa,
        Intro_Snowman,
        Intro_Toboggan,

        EasterEgg_Toboggan_DaddyPig       
    }
}
