/*
 * Holds static session flags and counters, shared app-wide. Initialize only yields one frame to
 * satisfy the manager interface.
 */
using Assets.QuareLio;
using System.Collections;
using System.Collections.Generic;

namespace Assets._Project.Code.Scripts.App.Managers
{
  public class SessionManager : Singleton<SessionManager>, IManager
  {
    public static bool HasPlayedDaddyPigEaster;
    public static int TobogganSnowflakeCount;
    public static bool TobogganBackToMainMenu;

    public IEnumerator Initialize()
    {
      yield return null;
    }
  }
}
