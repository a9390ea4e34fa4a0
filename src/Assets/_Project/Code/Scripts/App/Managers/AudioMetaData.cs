/*
 * Describes one sound request for the sound manager: either a clip or an identifier, with volume,
 * pitch, group, delay and looping settings. IsValid accepts it when a clip is set, when a Direct
 * type carries a non-empty name, or when any other type has a value above zero.
 */
using UnityEngine;

using Assets.QuareLio.Utils;

using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.Sound;

namespace Assets._Project.Code.Scripts.App.Managers
{
	[System.Serializable]
	public class AudioMetaData
	{
	    [Range(0,1)]
	    public float volume = 1f;
	    [Range(0,2)]
	    public float pitch = 1f;
	    public bool stopPrevious = true;

	    public SndGrp group = SndGrp.Fx;

	    public AudioClip clip;
	    public string name;
	    public SndType type;
	    public int value;
	    public bool localized;
	    public float delay;
	    public bool loop;
	    public bool stopOthers;

	    public override string ToString()
	    {
	        return string.Format("[AudioMetaData] [clip={0} | name={1} | group={2} | type={3} | value={4} | localized={5} | volume={6} | delay={7} | stopPrevious={8} | stopOthers={9}]", clip, name, group.GetName(), type.GetName(), value, localized, volume, delay, stopPrevious, stopOthers);
	    }

		public bool IsValid()
		{
			if (clip != null)
				return true;

			// Direct sounds are looked up by name, so an empty name cannot resolve.
			if (type == SndType.Direct && name != null && name != string.Empty)
				return true;

			// Non-Direct types identify the sound by value, so zero or a negative value fails.
			if (type != SndType.Direct && value > 0)
				return true;

			return false;
		}
	}
}
