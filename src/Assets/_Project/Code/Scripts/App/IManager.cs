/*
 * Managers implement Initialize as an IEnumerator, so their setup runs step by step.
 */
using UnityEngine;
using System.Collections;

namespace Assets._Project.Code.Scripts.App
{
    public interface IManager
	{
        IEnumerator Initialize();
	}
}
