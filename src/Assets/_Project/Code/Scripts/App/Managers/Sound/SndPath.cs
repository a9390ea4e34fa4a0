/*
 * Builds resource paths for sound files under "Sounds", with an optional locale folder, a group
 * folder and a file name. Named sounds use PATH. Numbered sounds use TYPED_PATH, which joins the
 * type name and a zero-padded number. META chooses between the two from an AudioMetaData, and the
 * one-letter helpers fix the type.
 */
using Assets.QuareLio.Utils;
using System.Linq;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers.Sound
{
  public class SndPath
  {
    /// <summary>
    /// Public and mutable. Changing it affects every later localized path.
    /// </summary>
    public static string ACTIVE_LOCALE = "en_gb";

    /// <summary>
    /// Creates the full path to a sound file given the typed input from a custom AudioMetaData instance.
    /// </summary>
    /// <param name="meta">The target <c>AudioMetaData</c> instance to build a path for.</param>
    /// <returns>fully formed path to the sound file.</returns>
    public static string META(AudioMetaData meta)
    {
      // A meta that already holds a clip has no path, so the caller gets an empty string.
      if (meta.clip != null)
      {
        Debug.LogError("Unable to determine path to snd file if clip specified.");
        return string.Empty;
      }

      if (meta.type != SndType.Direct)
      {
        return TYPED_PATH(meta.type, meta.value, meta.group, meta.localized);
      }

      else
      {
        return PATH(meta.name, meta.group, meta.localized);
      }
    }

    public static string Q(int value, SndGrp group = SndGrp.Voice, bool fromLocale = true)
    {
      return TYPED_PATH(SndType.Q, value, group, fromLocale);
    }

    public static string I(int value, SndGrp group = SndGrp.Voice, bool fromLocale = true)
    {
      return TYPED_PATH(SndType.I, value, group, fromLocale);
    }

    public static string R(int value, SndGrp group = SndGrp.Voice, bool fromLocale = true)
    {
      return TYPED_PATH(SndType.R, value, group, fromLocale);
    }

    public static string S(int value, SndGrp group = SndGrp.Voice, bool fromLocale = true)
    {
      return TYPED_PATH(SndType.S, value, group, fromLocale);
    }

    /// <summary>
    /// Unlike the other helpers, this defaults to the Fx group with no locale folder.
    /// </summary>
    public static string F(int value, SndGrp group = SndGrp.Fx, bool fromLocale = false)
    {
      return TYPED_PATH(SndType.F, value, group, fromLocale);
    }

    public static string M(int value, SndGrp group = SndGrp.Voice, bool fromLocale = true)
    {
      return TYPED_PATH(SndType.M, value, group, fromLocale);
    }

    public static string PATH(string name, SndGrp group, bool fromLocale = false)
    {
      return string.Format("Sounds{0}/{1}/{2}", 
        fromLocale ? "/" + ACTIVE_LOCALE : string.Empty,
        EnumUtils.GetName<SndGrp>(group), name);
    }

    /// <summary>
    /// With group name Voice, type name Q, value 7 and fromLocale true, this gives
    /// "Sounds/en_gb/Voice/Q_007". The "000" format pads to at least three digits, so 1234 stays
    /// "1234".
    /// </summary>
    public static string TYPED_PATH(SndType type, int value, SndGrp group, bool fromLocale)
    {
      return string.Format("Sounds{0}/{1}/{2}_{3}", 
        fromLocale ? "/" + ACTIVE_LOCALE : string.Empty,
        EnumUtils.GetName<SndGrp>(group), 
        EnumUtils.GetName<SndType>(type), 
        value.ToString("000"));
    }
  }
}
