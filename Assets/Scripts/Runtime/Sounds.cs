/*
 * Plays the game's music and one-shot sounds and keeps them in step with the player's sound
 * settings. Start indexes the bindings by id, waits until the player model is loaded, then adds
 * three audio sources: one for plain one-shots, one for pitched one-shots and a looping music
 * source. Update mirrors changes in the model's music and sound flags and in SoundPaused onto
 * those sources and the global listener, and counts down the per-group delays. The static
 * PlaySound overloads reach the instance through MainModel.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    /// <summary>
    /// Describes one sound; sounds sharing a Group share one cooldown, and a positive Delay starts
    /// that cooldown each time the sound plays.
    /// </summary>
    [Serializable]
    public class SoundBinding
    {
        public string Id;
        public string Group;
        public AudioClip Clip;
        public float Delay;
    }

    public class Sounds : MonoBehaviour
    {
        public SoundBinding[] SoundBinding;
        public AudioClip Music;

        /// <summary>
        /// Public pause request; Update copies it into soundPaused when it differs and mutes or
        /// unmutes the global listener.
        /// </summary>
        [NonSerialized, HideInInspector]
        public bool SoundPaused;

        private PlayerModel playerModel;
        private bool musicOn;
        private bool soundOn;
        private bool soundPaused;

        private AudioSource musicSource;
        private AudioSource soundSource;
        private AudioSource pitchSource;

        public Dictionary<string, SoundBinding> SoundMap;
        private Dictionary<string, float> delayMap;
        private HashSet<string> groups;

        private IEnumerator Start()
        {
            SoundMap = new Dictionary<string, SoundBinding>();
            delayMap = new Dictionary<string, float>();
            groups = new HashSet<string>();

            foreach (var sb in this.SoundBinding)
            {
                // Ids must be unique or Add throws; every group is registered with a zero delay,
                // so later lookups of a group always find an entry.
                SoundMap.Add(sb.Id, sb);
                delayMap[sb.Group] = 0f;
                groups.Add(sb.Group);
            }

            playerModel = SerializationHelper.PlayerModel;
            // The player model may not be loaded yet, so the coroutine polls it once a second
            // before creating any audio source.
            while (playerModel == null)
            {
                yield return new WaitForSeconds(1f);
                playerModel = SerializationHelper.PlayerModel;
            }

            soundOn = playerModel.SoundOn;
            soundSource = gameObject.AddComponent<AudioSource>();
            soundSource.volume = soundOn ? 1 : 0;
            pitchSource = gameObject.AddComponent<AudioSource>();
            pitchSource.volume = soundOn ? 1 : 0;

            musicOn = playerModel.MusicOn;
            musicSource = gameObject.AddComponent<AudioSource>();
            // Priority 0 is the highest AudioSource priority, ranking music above the sound
            // sources.
            musicSource.priority = 0;
            musicSource.clip = Music;
            musicSource.volume = 0.75f;
            musicSource.loop = true;

            if (musicOn)
            {
                musicSource.Play();
            }
        }

        private void Update()
        {
            if (playerModel == null)
            {
                playerModel = SerializationHelper.PlayerModel;
                if (playerModel == null)
                {
                    return;
                }
            }

            // Only a change in the model's flag acts, so music is not restarted every frame.
            if (musicOn != playerModel.MusicOn)
            {
                musicOn = playerModel.MusicOn;
                if (musicOn)
                {
                    musicSource.volume = 0.5f;
                    musicSource.Play();
                }
                else
                {
                    musicSource.Stop();
                }
            }

            if (soundOn != playerModel.SoundOn)
            {
                soundOn = playerModel.SoundOn;
                soundSource.volume = soundOn ? 1 : 0;
                pitchSource.volume = soundOn ? 1 : 0;
            }

            if (soundPaused != SoundPaused)
            {
                soundPaused = SoundPaused;
                AudioListener.volume = soundPaused ? 0 : 1;
            }

            var deltaTime = Time.deltaTime;
            // Delays only decrease while positive, so each stops at or just below zero and the
            // group can play again.
            foreach (var group in groups)
            {
                float delay;
                if (delayMap.TryGetValue(group, out delay) && delay > 0)
                {
                    delayMap[group] = delay - deltaTime;
                }
            }
        }

        /// <summary>
        /// Applies the current SoundPaused value to the listener at once, since Update acts only
        /// when the value changes.
        /// </summary>
        public void UpdateAfterInit()
        {
            soundPaused = SoundPaused;
            AudioListener.volume = soundPaused ? 0 : 1;
        }

        /// <summary>
        /// A group still cooling down drops the sound rather than queuing it: with Delay 0.2, a
        /// second sound of that group within 0.2 s is skipped.
        /// </summary>
        private void DoPlaySound(SoundBinding sb)
        {
            if (delayMap[sb.Group] > 0)
            {
                return;
            }

            soundSource.PlayOneShot(sb.Clip);

            if (sb.Delay > 0)
            {
                delayMap[sb.Group] = sb.Delay;
            }
        }

        private void DoPlaySound(string id)
        {
            DoPlaySound(SoundMap[id]);
        }

        /// <summary>
        /// Pitched sounds use their own source, so setting pitch leaves the plain source untouched;
        /// the volume argument applies only while sound is on.
        /// </summary>
        private void DoPlaySound(SoundBinding sb, float volume, float pitch)
        {
            if (delayMap[sb.Group] > 0)
            {
                return;
            }

            pitchSource.pitch = pitch;
            pitchSource.volume = soundOn ? volume : 0f;
            pitchSource.PlayOneShot(sb.Clip);

            if (sb.Delay > 0)
            {
                delayMap[sb.Group] = sb.Delay;
            }
        }

        private void DoPlaySound(string id, float volume, float pitch)
        {
            DoPlaySound(SoundMap[id], volume, pitch);
        }

        public static void PlaySound(SoundBinding sb)
        {
            MainModel.Instance.Sounds.DoPlaySound(sb);
        }

        /// <summary>
        /// Null or empty ids are ignored; an id not in SoundMap makes the dictionary lookup throw.
        /// </summary>
        public static void PlaySound(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                MainModel.Instance.Sounds.DoPlaySound(id);
            }
        }

        public static void PlaySound(string id, float volume, float pitch)
        {
            if (!string.IsNullOrEmpty(id))
            {
                MainModel.Instance.Sounds.DoPlaySound(id, volume, pitch);
            }
        }
    }
}
