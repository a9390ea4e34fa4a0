/*
 * Describes one scene, holding its enum value, its name and the asset-bundle path built from that
 * name. For example, Scene.Gameplay gets Bundle "assets/scenes/gameplay.unity3d".
 */
using Assets.QuareLio.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers
{
  [System.Serializable]
  public class SceneMeta
  {
    public SceneManager.Scene Scene;
    public string Name;
    public string Bundle;
    public List<string> texturePaths;

    public SceneMeta(SceneManager.Scene scene)
    {
      Scene = scene;
      Name = System.Enum.GetName(typeof(SceneManager.Scene), scene);
      Bundle = string.Format("assets/scenes/{0}.unity3d", Name.ToLowerInvariant());
    }
  }
}
