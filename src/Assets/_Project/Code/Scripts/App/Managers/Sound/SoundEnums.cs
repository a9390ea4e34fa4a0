/*
 * Sound enums: SndGrp separates voice, effect and music sounds, and SndType lists Direct plus
 * single-letter kinds.
 */
using UnityEngine;
using Uween;
using Assets._Project.Code.Scripts.Utils;
using UnityEngine.UI;

namespace Assets._Project.Code.Scripts.App.Managers.Sound
{
    public enum SndType
    {
        Direct,
        Q,
        I,
        R,
        S,
        F,
        M
    }

    public enum SndGrp
    {
        Voice,
        Fx,
        Music
    }
}
