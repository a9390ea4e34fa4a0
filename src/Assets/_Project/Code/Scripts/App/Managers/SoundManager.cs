/*
 * Plays, stops, fades and caches game audio through a pool of AudioSource components grouped by
 * SndGrp, plus a cache of clips loaded from Resources and keyed by path. Overloads that take
 * metadata or a path resolve to an AudioClip, and clip overloads then find their sources by
 * comparing each pooled source's current clip. Playing reuses an idle source from the group's pool
 * or adds a new one, and sets its volume from the master, group and per-call volumes. Stopping
 * clears a source's clip so the source goes back to the pool, and disposing drops cache entries
 * and stops every source still using those clips. Fades run as coroutines tracked per source so
 * that a new fade or a stop can cancel the old one, and the static wrappers forward to the
 * singleton Instance unless applicationIsQuitting is set.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using Assets.QuareLio;
using Assets._Project.Code.Scripts.App.Managers.Sound;

namespace Assets._Project.Code.Scripts.App.Managers
{
    /// <summary>
    /// Every pooled AudioSource is added as a component on this object's own GameObject, and
    /// DisposeSources depends on that when it tears the pool down.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>, IManager
    {
        /// <summary>
        /// Only the metadata overload of play reads this flag, to log each request before it is
        /// resolved.
        /// </summary>
        public bool   log                   = false;
        /// <summary>
        /// Read only when play computes a new source's volume, so changes never reach sounds
        /// already playing; assigning the field directly bypasses the clamp that the volume
        /// property applies.
        /// </summary>
        public float  masterVolume          = 1.0f;
        /// <summary>
        /// These three inspector values are copied into _groupVolumes once in Awake, so editing the
        /// fields after that has no effect; use setVolume(group, value) instead.
        /// </summary>
        public float  masterFxVolume        = 1.0f;
        public float  masterVoiceVolume     = 1.0f;
        public float  masterMusicVolume     = 1.0f;
    
        /// <summary>
        /// Holds entries only for the three groups added in Awake, and play and getVolume index it
        /// directly, so a group without an entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<SndGrp, float>               _groupVolumes   = new Dictionary<SndGrp, float>();
        /// <summary>
        /// Per-group pools of sources; CreateSource creates a list the first time a group plays,
        /// and only DisposeSources removes one, so sources are kept and reused between sounds.
        /// </summary>
        private Dictionary<SndGrp, List<AudioSource>>    _sources        = new Dictionary<SndGrp, List<AudioSource>>();
        /// <summary>
        /// Cache of Resources paths to clips; a failed load is stored as null, and several paths
        /// may map to the same clip, which dispose(AudioClip) accounts for.
        /// </summary>
        private Dictionary<string, AudioClip>            _clips          = new Dictionary<string, AudioClip>();
        /// <summary>
        /// At most one running fade per source, because Dictionary.Add throws on a duplicate key;
        /// fade cancels the old entry before adding, and the fade's callback removes its own entry.
        /// </summary>
        private Dictionary<AudioSource, Coroutine>       _fades          = new Dictionary<AudioSource, Coroutine>(); 

        private void Awake()
        {
            // Values are not clamped here, unlike setVolume, so an inspector value above 1 or
            // below 0 passes straight into the volume product.
            _groupVolumes.Add(SndGrp.Fx, masterFxVolume);
            _groupVolumes.Add(SndGrp.Voice, masterVoiceVolume);
            _groupVolumes.Add(SndGrp.Music, masterMusicVolume);
        }

        /// <summary>
        /// Yields once and ends, so a caller stepping through it finishes after one step; the group
        /// volumes are already set by Awake at this point.
        /// </summary>
        public IEnumerator Initialize()
        {
            yield return null;
        }

        /// <summary>
        /// A clip in the metadata is used directly; only when it is null does SndPath.META supply a
        /// cache path, so loading and caching happen only on that branch.
        /// </summary>
        public AudioSource play(AudioMetaData meta, bool autoDispose = false)
        {
            if(log) Debug.Log($"Playing Snd from Meta: {meta}");

            if(meta.clip != null)
            {
                return play(meta.clip, meta.group, meta.volume, meta.pitch, meta.delay, 
                    meta.loop, meta.stopPrevious, meta.stopOthers, autoDispose);
            }
            else
            {
                return play(SndPath.META(meta), meta.group, meta.volume, meta.pitch, meta.delay, 
                    meta.loop, meta.stopPrevious, meta.stopOthers, autoDispose);
            }
        }

        /// <summary>
        /// When Resources.Load finds nothing, null is cached under the path and the clip overload
        /// logs an error and returns null; the null entry stays until that path is disposed.
        /// </summary>
        public AudioSource play(string path, SndGrp group, float volume = 1.0f, float pitch = 1.0f, float delay = 0, 
            bool loop = false, bool stopPrevious = true, bool stopOthers = false, bool autoDispose = false)
        {
            // Load the clip into memory if it isn't already
            if(!_clips.ContainsKey(path)) _clips.Add(path, Resources.Load<AudioClip>(path));

            return play(_clips[path], group, volume, pitch, delay, loop, stopPrevious, stopOthers, autoDispose);
        }

        /// <summary>
        /// Central play routine that every other play overload reaches; it returns the configured
        /// source, or null for a null clip, so callers can keep the source for later stop or fade
        /// calls.
        /// </summary>
        public AudioSource play(AudioClip clip, SndGrp group, float volume = 1.0f, float pitch = 1.0f, float delay = 0, 
            bool loop = false, bool stopPrevious = true, bool stopOthers = false, bool autoDispose = false)
        {
            if(clip == null)
            {
                Debug.LogError("AudioClip is null");
                return null;
            }
            // stopOthers clears only this group; when stopPrevious is also true, exceptClip is
            // null and every source in the group with a clip is stopped, otherwise sources already
            // playing this same clip are kept.
            if(stopOthers)
            {
                stopAll(group, (stopPrevious) ? null : clip);
            }
            else if(stopPrevious)
            {
                // Stops this clip in every group; the autoDispose flag is passed as disposeClip,
                // so an auto-disposing play also removes the clip from the cache, which is
                // harmless here because the clip reference is already in hand.
                stop(clip, autoDispose);
            }

            // Returns the first non-playing source in the group or a new one; since earlier stops
            // have just run, a source stopped above may be reused straight away.
            AudioSource source = CreateSource(group);
            // A reused source may still have a fade registered; cancelling it keeps the old
            // coroutine from overwriting the volume set just below.
            stopFade(source);

            // Example: master 0.8, Fx group 0.5, requested volume 1.5 clamps to 1, giving 0.8 ×
            // 0.5 × 1 = 0.4.
            source.volume = masterVolume * _groupVolumes[group] * Mathf.Clamp01(volume);
            source.pitch = pitch;
            source.clip = clip;
            source.loop = loop;
            // A delay of zero or below plays at once; a positive delay is passed to PlayDelayed in
            // seconds.
            if(delay > 0)
            {
                source.PlayDelayed(delay);
            }
            else
            {
                source.Play();
            }

            if(autoDispose)
            {
                // The coroutine polls the source each frame and disposes it once playback ends;
                // flush's StopAllCoroutines cancels these too.
                StartCoroutine(AutoDispose(source));
            }

            return source;
        }

        /// <summary>
        /// Polls isPlaying once per frame, so the dispose runs on the first frame the source
        /// reports stopped, including after a manual stop.
        /// </summary>
        private IEnumerator AutoDispose(AudioSource source)
        {
            while(source.isPlaying) yield return null;

            // Disposing through the source also removes its clip from the cache and stops any
            // other source that still plays that clip.
            dispose(source);
        }

        /// <summary>
        /// Resolves the metadata to a clip or to a SndPath.META path, as play does, so the same
        /// metadata stops what it started.
        /// </summary>
        public void stop(AudioMetaData meta, bool disposeClip = true)
        {
            if(meta.clip != null)
            {
                stop(meta.clip, disposeClip);
            }
            else
            {
                stop(SndPath.META(meta), disposeClip);
            }
        }

        /// <summary>
        /// A path not in the cache returns at once, so clips passed directly to play cannot be
        /// stopped by path.
        /// </summary>
        public void stop(string path, bool disposeClip = true)
        {
            if(!_clips.ContainsKey(path)) return;

            // Sources are stopped without disposing per source; the cache entry for this path is
            // then dropped separately when disposeClip is true.
            stop(_clips[path], false);
            if(disposeClip) dispose(path);
        }

        /// <summary>
        /// Matching is by the clip each pooled source holds, so this stops the clip in every group;
        /// with disposeClip true every cache path for the clip is removed too.
        /// </summary>
        public void stop(AudioClip clip, bool disposeClip = true)
        {
            stop(GetSourcesWithClip(clip), false);
            if(disposeClip) dispose(clip);
        }

        /// <summary>
        /// Each source is stopped with the caller's disposeClip, so disposing is attempted once per
        /// source; after the first, the clip is no longer cached and later attempts return early.
        /// </summary>
        public void stop(List<AudioSource> sources, bool disposeClip = true)
        {
            foreach(AudioSource source in sources)
            {
                stop(source, disposeClip);
            }
        }

        /// <summary>
        /// A null source is allowed: nothing is stopped, and the captured clip is null, so the
        /// dispose at the end returns early.
        /// </summary>
        public void stop(AudioSource source, bool disposeClip = true)
        {
            AudioClip clip = (source != null) ? source.clip : null;
            if(source != null)
            {
                if(source.isPlaying)
                    source.Stop();

                stopFade(source);
                // Rewinding and clearing the clip returns the source to the pool; clip-based
                // lookups no longer match it and a later play starts it from the beginning.
                source.time = 0;
                source.clip = null;
            }
            if(disposeClip) dispose(clip);
        }

        /// <summary>
        /// Stops every pooled source in every group while keeping cached clips; the keys are not
        /// changed during the loop, since stop never touches _sources.
        /// </summary>
        public void stopAll()
        {
            foreach(SndGrp group in _sources.Keys)
            {
                stopAll(group);
            }
        }

        public void stopAll(SndGrp group)
        {
            var sources = GetSourceList(group);
            if(sources == null) return;

            for(var i = 0; i < sources.Count; i++)
            {
                stop(sources[i], false);
            }
        }

        /// <summary>
        /// Like the group overload, applied to every group, so only sources holding exceptClip keep
        /// playing.
        /// </summary>
        public void stopAll(AudioClip exceptClip)
        {
            foreach(SndGrp group in _sources.Keys)
            {
                stopAll(group, exceptClip);
            }
        }

        public void stopAll(SndGrp group, AudioClip exceptClip)
        {
            var sources = GetSourceList(group);
            if(sources == null) return;

            for(var i = 0; i < sources.Count; i++)
            {
                var source = sources[i];
                // Sources whose clip equals exceptClip are left untouched; with exceptClip null
                // this also skips idle sources, whose clip stop has already cleared.
                if(source.clip == exceptClip) continue;

                stop(source, false);
            }
        }

        public void disposeAll()
        {
            // The keys are copied first because dispose removes entries, and changing a Dictionary
            // while enumerating it throws InvalidOperationException.
            var paths = _clips.Keys.ToArray();
            foreach(string path in paths)
            {
                dispose(path);
            }
        }

        public void dispose(AudioMetaData meta)
        {
            if(meta.clip != null)
            {
                dispose(meta.clip);
            }
            else
            {
                dispose(SndPath.META(meta));
            }
        }

        /// <summary>
        /// Stops every source playing the cached clip before dropping the entry; only this path's
        /// key is removed, so other paths mapped to the same clip stay cached.
        /// </summary>
        public void dispose(string path)
        {
            if(!_clips.ContainsKey(path)) return;

            stop(_clips[path], false);
            _clips.Remove(path);
        }

        public void dispose(AudioClip clip)
        {
            // A clip that is not a cached value returns at once, so clips played directly as
            // AudioClip are never stopped by this method.
            if(!_clips.ContainsValue(clip) || clip == null) return;

            stop(clip, false);
            // Removes every path mapped to this clip; the matches are copied to a list first so
            // the dictionary is not changed while it is being enumerated.
            var kvps = _clips.Where(kvp=> kvp.Value == clip).ToList();
            for(var i = 0; i < kvps.Count; i++)
            {
                var kvp = kvps[i];
                _clips.Remove(kvp.Key);
            }
        }

        /// <summary>
        /// The clip is disposed first, stopping every source using it if it was cached, and then
        /// this source is stopped and cleared even when its clip was not cached.
        /// </summary>
        public void dispose(AudioSource source)
        {
            if(source != null) dispose(source.clip);
            stop(source, false);
        }

        /// <summary>
        /// Resets the manager: coroutines are stopped first so no fade or AutoDispose touches
        /// sources while they are being destroyed, then the cache is emptied, then the pools.
        /// </summary>
        public void flush()
        {
            StopAllCoroutines();
            disposeAll();
            // Group keys are copied because DisposeSources removes each group from _sources during
            // the loop.
            var sndGrps = _sources.Keys.ToArray();
            for(var i = 0; i < sndGrps.Length; i++)
            {
                var group = sndGrps[i];
                DisposeSources(group);
            }
        }

        /// <summary>
        /// Resolves metadata the same way as play and stop, then returns the first playing source
        /// found for the clip.
        /// </summary>
        public AudioSource getPlayingSource(AudioMetaData meta)
        {
            if(meta.clip != null)
            {
                return getPlayingSource(meta.clip);
            }
            else
            {
                return getPlayingSource(SndPath.META(meta));
            }
        }

        public AudioSource getPlayingSource(string path)
        {
            if(!_clips.ContainsKey(path)) return null;

            return getPlayingSource(_clips[path]);
        }

        /// <summary>
        /// Groups are searched in dictionary key order, and within a group in pool order; null
        /// means no source holding the clip is currently playing.
        /// </summary>
        public AudioSource getPlayingSource(AudioClip clip)
        {   
            var sources = GetSourcesWithClip(clip);
            foreach(AudioSource source in sources)
            {
                if(source.isPlaying) return source;
            }
            return null;
        }

        /// <summary>
        /// Fades every source holding the clip, playing or not, from each source's current volume
        /// to endVolume.
        /// </summary>
        public void fade(AudioMetaData meta, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(meta.clip != null)
            {
                fade(meta.clip, endVolume, duration, onComplete);
            }
            else
            {
                fade(SndPath.META(meta), endVolume, duration, onComplete);
            }
        }

        public void fade(string path, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(!_clips.ContainsKey(path)) return;

            var clip = _clips[path];
            fade(clip, endVolume, duration, onComplete);
        }

        /// <summary>
        /// Each matching source gets its own coroutine, so onComplete runs once per source.
        /// </summary>
        public void fade(AudioClip clip, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            var sources = GetSourcesWithClip(clip);
            foreach(AudioSource source in sources)
            {
                fade(source, endVolume, duration, onComplete);
            }
        }

        /// <summary>
        /// A running fade on the same source is cancelled first, so the new fade starts from
        /// whatever volume the old one had reached.
        /// </summary>
        public void fade(AudioSource source, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(_fades.ContainsKey(source))
            {
                stopFade(source);
            }
            // StartCoroutine runs CoFade up to its first yield before Add executes, so with a zero
            // duration or a volume already at endVolume the callback runs inside StartCoroutine.
            _fades.Add(source, StartCoroutine(CoFade(source, endVolume, duration, src =>
            {
                _fades.Remove(src);
                // The callback receives the source this method was called with, which is the same
                // object CoFade passes back as src.
                if(onComplete != null) onComplete(source);
            })));
        }

        public void fadeOut(AudioMetaData meta, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            if(meta.clip != null)
            {
                fadeOut(meta.clip, duration, disposeClip, onComplete);
            }
            else
            {
                fadeOut(SndPath.META(meta), duration, disposeClip, onComplete);
            }
        }

        public void fadeOut(string path, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            if(!_clips.ContainsKey(path)) return;

            var clip = _clips[path];
            fadeOut(clip, duration, disposeClip, onComplete);
        }

        public void fadeOut(AudioClip clip, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            var sources = GetSourcesWithClip(clip);
            foreach(AudioSource source in sources)
            {
                fadeOut(source, duration, disposeClip, onComplete);
            }
        }

        /// <summary>
        /// Fades to silence, then stops the source; with the default disposeClip true the clip
        /// leaves the cache and every other source using it is also stopped.
        /// </summary>
        public void fadeOut(AudioSource source, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            fade(source, 0, duration, src => 
            {
                // Calls the static Stop, so the stop is skipped when applicationIsQuitting is set
                // by the time the fade ends.
                Stop(src, disposeClip);
                if(onComplete != null) onComplete(source);
            });
        }

        public void stopFade(AudioMetaData meta)
        {
            if(meta.clip != null)
            {
                stopFade(meta.clip);
            }
            else
            {
                stopFade(SndPath.META(meta));
            }
        }

        public void stopFade(string path)
        {
            if(!_clips.ContainsKey(path)) return;

            var clip = _clips[path];
            stopFade(clip);
        }

        public void stopFade(AudioClip clip)
        {
            var sources = GetSourcesWithClip(clip);
            foreach(AudioSource source in sources)
            {
                stopFade(source);
            }
        }

        /// <summary>
        /// Cancelling removes the source from _fades without running the fade's callback, so
        /// onComplete, and for fadeOut the stop, never happens.
        /// </summary>
        public void stopFade(AudioSource source)
        {
            if(_fades.ContainsKey(source))
            {
                if(_fades[source] != null) StopCoroutine(_fades[source]);
                _fades.Remove(source);
            }
        }

        /// <summary>
        /// Linear fade driven by Time.deltaTime, so it follows scaled game time and does not
        /// advance while the time scale is zero.
        /// </summary>
        private IEnumerator CoFade(AudioSource source, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            // The start volume is captured once so every step interpolates from the same origin
            // rather than compounding from the last frame.
            float startVol = source.volume;
            float time = 0, progress = 0;
            
            // Ends when the target volume is reached or the duration has elapsed; a zero or
            // negative duration skips the loop and completes at once.
            while(source.volume != endVolume && time < duration)
            {
                time += Time.deltaTime;
                // Clamping time to the duration makes the last step land exactly on endVolume.
                // Example: start 0.8, end 0, duration 0.5, frames of 0.1 s give 0.64, 0.48, 0.32,
                // 0.16, 0.
                if(time > duration) time = duration;

                progress = time / duration;
                source.volume = startVol + (endVolume - startVol)*progress;

                // Waits for the end of each frame before the next volume step.
                yield return new WaitForEndOfFrame();
            }

            if(onComplete != null) onComplete(source);
        }

        public bool isPlaying(AudioMetaData meta)
        {
            if(meta.clip != null)
            {
                return isPlaying(meta.clip);
            }
            else
            {
                return isPlaying(SndPath.META(meta));
            }
        }

        public bool isPlaying(string path)
        {
            if(!_clips.ContainsKey(path)) return false;

            return isPlaying(_clips[path]);
        }

        /// <summary>
        /// GetSourcesWithClip never returns null, so the null check only guards the loop.
        /// </summary>
        public bool isPlaying(AudioClip clip)
        {
            var sources = GetSourcesWithClip(clip);
            if(sources != null)
            {
                for(var i = 0; i < sources.Count; i++)
                {
                    var source = sources[i];
                    if(source.isPlaying) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any source in the group's pool is playing; a group that has never played has
        /// no list and returns false.
        /// </summary>
        public bool isPlaying(SndGrp group)
        {
            var sources = GetSourceList(group);
            if(sources != null)
            {
                for(var i = 0; i < sources.Count; i++)
                {
                    var source = sources[i];
                    if(source.isPlaying) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any group reports a playing source; stops at the first one found.
        /// </summary>
        public bool isPlaying()
        {
            foreach(SndGrp group in _sources.Keys)
            {
                if(isPlaying(group)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the live pool list, not a copy, so CreateSource can add to it; null means the
        /// group has never played or was disposed.
        /// </summary>
        private List<AudioSource> GetSourceList(SndGrp group)
        {
            if(_sources.ContainsKey(group)) return _sources[group];

            return null;
        }

        /// <summary>
        /// The first call for a group creates and registers its list, so later lookups find the
        /// same pool.
        /// </summary>
        private AudioSource CreateSource(SndGrp group)
        {
            var list = GetSourceList(group);
            if(list == null) _sources[group] = list = new List<AudioSource>();

            // Reuse is decided only by isPlaying, so a source that was merely paused or finished
            // counts as free.
            for(var i = 0; i < list.Count; i++)
            {
                if(!list[i].isPlaying) return list[i];
            }

            // A new component is added only when every pooled source in the group is playing, so
            // the pool grows to the peak number of overlapping sounds in that group.
            AudioSource src = gameObject.AddComponent<AudioSource>();
            list.Add(src);
            return src;
        }

        /// <summary>
        /// Collects matches from all groups; with a null clip it matches idle sources whose clip
        /// stop has cleared.
        /// </summary>
        private List<AudioSource> GetSourcesWithClip(AudioClip clip)
        {
            var sources = new List<AudioSource>();
            foreach(SndGrp group in _sources.Keys)
            {
                var groupSources = GetSourcesWithClip(clip, group);
                if(groupSources.Count > 0)
                {
                    sources.AddRange(groupSources);
                }
            }
            return sources;
        }

        /// <summary>
        /// Returns an empty list rather than null for a group without a pool, so callers can loop
        /// without checks.
        /// </summary>
        private List<AudioSource> GetSourcesWithClip(AudioClip clip, SndGrp group)
        {
            var sources = new List<AudioSource>();
            var list = GetSourceList(group);
            if(list != null)
            {
                for(var i = 0; i < list.Count; i++)
                {
                    AudioSource source = list[i];
                    if(source.clip == clip)
                    {
                        sources.Add(source);
                    }
                }
            }
            return sources;
        }

        /// <summary>
        /// Does nothing for a group without a pool.
        /// </summary>
        private void DisposeSources(SndGrp group)
        {
            var list = GetSourceList(group);
            if(list != null)
            {
                // GetComponents returns every AudioSource on this GameObject, not only the
                // group's, so the first group processed destroys all pooled sources and later
                // groups just drop their lists.
                var sources = GetComponents(typeof(AudioSource));
                foreach(Component c in sources) DestroyImmediate(c);
                _sources.Remove(group);
            }
        }

        /// <summary>
        /// The setter clamps to 0..1; it changes the volume only for sounds started afterwards.
        /// </summary>
        public float volume
        { get { return masterVolume; } set { masterVolume = Mathf.Clamp01(value); } }

        public float getVolume()
        {
            return volume;
        }

        /// <summary>
        /// Indexes the dictionary directly, so a group without an entry from Awake throws
        /// KeyNotFoundException.
        /// </summary>
        public float getVolume(SndGrp group)
        {
            return _groupVolumes[group];
        }

        public void setVolume(float value)
        {
            volume = value;
        }

        /// <summary>
        /// Assigning through the indexer also adds an entry for a group that Awake did not add,
        /// after which that group can be played and queried.
        /// </summary>
        public void setVolume(SndGrp group, float value)
        {
            _groupVolumes[group] = Mathf.Clamp01(value);
        }

        #region Static Method Helper Methods

        /// <summary>
        /// Each static wrapper checks applicationIsQuitting before touching Instance and returns
        /// null, false or 0 instead of reaching the singleton.
        /// </summary>
        public static AudioSource Play(AudioMetaData meta, bool autoDispose = false)
        {
            if(applicationIsQuitting) return null;
            return Instance.play(meta, autoDispose);
        }

        public static AudioSource Play(string path, SndGrp group, float volume = 1.0f, float pitch = 1.0f, float delay = 0, 
            bool loop = false, bool stopPrevious = true, bool stopOthers = false, bool autoDispose = false)
        {
            if(applicationIsQuitting) return null;
            return Instance.play(path, group, volume, pitch, delay, loop, stopPrevious, stopOthers, autoDispose);
        }

        public static AudioSource Play(AudioClip clip, SndGrp group, float volume = 1.0f, float pitch = 1.0f, float delay = 0, 
            bool loop = false, bool stopPrevious = true, bool stopOthers = false, bool autoDispose = false)
        {
            if(applicationIsQuitting) return null;
            return Instance.play(clip, group, volume, pitch, delay, loop, stopPrevious, stopOthers, autoDispose);
        }

        public static void Stop(AudioMetaData meta, bool disposeClip = true)
        {
            if(applicationIsQuitting) return;
            Instance.stop(meta, disposeClip);
        }

        public static void Stop(string path, bool disposeClip = true)
        {
            if(applicationIsQuitting) return;
            Instance.stop(path, disposeClip);
        }

        public static void Stop(AudioClip clip, bool disposeClip = true)
        {
            if(applicationIsQuitting) return;
            Instance.stop(clip, disposeClip);
        }

        public static void Stop(AudioSource source, bool disposeClip = true)
        {
            if(applicationIsQuitting) return;
            Instance.stop(source, disposeClip);
        }

        public static void StopAll()
        {
            if(applicationIsQuitting) return;
            Instance.stopAll();
        }

        public static void StopAll(SndGrp group)
        {
            if(applicationIsQuitting) return;
            Instance.stopAll(group);
        }

        public static void StopAll(AudioClip exceptClip)
        {
            if(applicationIsQuitting) return;
            Instance.stopAll(exceptClip);
        }

        public static void StopAll(SndGrp group, AudioClip exceptClip)
        {
            if(applicationIsQuitting) return;
            Instance.stopAll(group, exceptClip);
        }

        public static void DisposeAll()
        {
            if(applicationIsQuitting) return;
            Instance.disposeAll();
        }

        public static void Dispose(AudioMetaData meta)
        {
            if(applicationIsQuitting) return;
            Instance.dispose(meta);
        }

        public static void Dispose(string path)
        {
            if(applicationIsQuitting) return;
            Instance.dispose(path);
        }

        public static void Dispose(AudioClip clip)
        {
            if(applicationIsQuitting) return;
            Instance.dispose(clip);
        }

        public static void Dispose(AudioSource source)
        {
            if(applicationIsQuitting) return;
            Instance.dispose(source);
        }

        public static void Flush()
        {
            if(applicationIsQuitting) return;
            Instance.flush();
        }

        public static AudioSource GetPlayingSource(AudioMetaData meta)
        {
            if(applicationIsQuitting) return null;
            return Instance.getPlayingSource(meta);
        }

        public static AudioSource GetPlayingSource(string path)
        {
            if(applicationIsQuitting) return null;
            return Instance.getPlayingSource(path);
        }

        public static AudioSource GetPlayingSource(AudioClip clip)
        {   
            if(applicationIsQuitting) return null;
            return Instance.getPlayingSource(clip);
        }

        public static void Fade(AudioMetaData meta, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fade(meta, endVolume, duration, onComplete);
        }

        public static void Fade(string path, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fade(path, endVolume, duration, onComplete);
        }

        public static void Fade(AudioClip clip, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fade(clip, endVolume, duration, onComplete);
        }

        public static void Fade(AudioSource source, float endVolume = 0, float duration = 0.5f, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fade(source, endVolume, duration, onComplete);
        }

        public static void FadeOut(AudioMetaData meta, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fadeOut(meta, duration, disposeClip, onComplete);
        }

        public static void FadeOut(string path, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fadeOut(path, duration, disposeClip, onComplete);
        }

        public static void FadeOut(AudioClip clip, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fadeOut(clip, duration, disposeClip, onComplete);
        }

        public static void FadeOut(AudioSource source, float duration = 0.5f, bool disposeClip = true, Action<AudioSource> onComplete = null)
        {
            if(applicationIsQuitting) return;
            Instance.fadeOut(source, duration, disposeClip, onComplete);
        }

        public static void StopFade(AudioMetaData meta)
        {
            if(applicationIsQuitting) return;
            Instance.stopFade(meta);
        }

        public static void StopFade(string path)
        {
            if(applicationIsQuitting) return;
            Instance.stopFade(path);
        }

        public static void StopFade(AudioClip clip)
        {
            if(applicationIsQuitting) return;
            Instance.stopFade(clip);
        }

        public static void StopFade(AudioSource source)
        {
            if(applicationIsQuitting) return;
            Instance.stopFade(source);
        }

        public static bool IsPlaying(AudioMetaData meta)
        {
            if(applicationIsQuitting) return false;
            return Instance.isPlaying(meta);
        }

        public static bool IsPlaying(string path)
        {
            if(applicationIsQuitting) return false;
            return Instance.isPlaying(path);
        }

        public static bool IsPlaying(AudioClip clip)
        {
            if(applicationIsQuitting) return false;
            return Instance.isPlaying(clip);
        }

        public static bool IsPlaying(SndGrp group)
        {
            if(applicationIsQuitting) return false;
            return Instance.isPlaying(group);
        }

        public static bool IsPlaying()
        {
            if(applicationIsQuitting) return false;
            return Instance.isPlaying();
        }

        /// <summary>
        /// While quitting, the getter reports 0 and the setter ignores the value; otherwise the
        /// instance property applies its clamp.
        /// </summary>
        public static float Volume
        { get { if(applicationIsQuitting) return 0; return Instance.volume; } set { if(!applicationIsQuitting) Instance.volume = value; } }

        public static float GetVolume()
        {
            if(applicationIsQuitting) return 0;
            return Instance.volume;
        }

        public static float GetVolume(SndGrp group)
        {
            if(applicationIsQuitting) return 0;
            return Instance.getVolume(group);
        }       

        public static void SetVolume(float value)
        {
            if(applicationIsQuitting) return;
            Instance.setVolume(value);
        }

        public static void SetVolume(SndGrp group, float value)
        {
            if(applicationIsQuitting) return;
            Instance.setVolume(group, value);
        }

        #endregion
    }
}
