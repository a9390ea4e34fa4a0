// The scenes the start registers, each built in code from the game's real classes as its scene file would hold them.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Boot", BootScene);
            RegisterFrontEnd();
            RegisterGameplay();
        }

        static partial void RegisterFrontEnd();
        static partial void RegisterGameplay();
    }
}
