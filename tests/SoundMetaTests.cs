/*
 * Checks that AudioMetaData's text form names its group and type, and that IsValid accepts data
 * with a group, type and name but rejects data with only a type set.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Xunit;

namespace Tests
{
    public class SoundMetaTests
    {
        [Fact]
        public void AudioMetaDataNamesItsGroupAndTypeThroughGetName()
        {
            var meta = new AudioMetaData { group = SndGrp.Music, type = SndType.Direct, name = "theme" };
            var text = meta.ToString();
            Assert.Contains("group=Music", text);
            Assert.Contains("type=Direct", text);
            Assert.True(meta.IsValid());
            Assert.False(new AudioMetaData { type = SndType.Direct }.IsValid());
        }
    }
}
