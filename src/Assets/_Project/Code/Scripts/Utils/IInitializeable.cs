/*
 * Component contract with a single parameterless, synchronous Initialize method.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public interface IInitializeable
    {
        void Initialize();
    }
}
