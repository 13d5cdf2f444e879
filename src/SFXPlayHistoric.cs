/*
 * Records, per clip, up to the five most recent play times, newest first, and answers whether
 * another play fits a count limit over a time window. It uses real time since startup, so game
 * time scaling does not affect throttling.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXPlayHistoric
{
    public const int MaxTimesRecorded = 5;

    public SFXPlayHistoric()
    {
        Reset();
    }

    public void Reset()
    {
        soundsPlayedTime.Clear();
    }
        
    public void SoundPlayed(AudioClip sound)
    {
        if (!soundsPlayedTime.ContainsKey(sound)) {
            soundsPlayedTime.Add(sound, new List<float>(MaxTimesRecorded));
        }

        List<float> playList = soundsPlayedTime[sound];
        float currTime = Time.realtimeSinceStartup;

        // Remove last item?
        if (playList.Count == MaxTimesRecorded) {
            playList.RemoveAt(playList.Count - 1);
        }

        playList.Insert(0, currTime);
    }

    public bool CanPlaySound(AudioClip sound, int maxSounds, float timeToCheck)
    {
        if (!soundsPlayedTime.ContainsKey(sound)) {
            // A clip that has never been played is always allowed.
            return true;
        }

        DebugUtils.Assert(maxSounds <= MaxTimesRecorded, "The given number of sounds is higher than the max recorded times! Review this code");

        List<float> playList = soundsPlayedTime[sound];
        float currTime = Time.realtimeSinceStartup;

        int count = 0;
        for (int i = 0; i < playList.Count; ++i) {
            float deltaTime = currTime - playList[i];
            if (deltaTime <= timeToCheck) {
                ++count;
            }
        }

        // With maxSounds 2 and a 0.25 window, plays at 10.0 and 10.1 block a request at 10.2, but
        // at 10.3 only one play is inside the window, so it is allowed.
        return count < maxSounds;
    }

    private Dictionary<AudioClip, List<float>> soundsPlayedTime = new Dictionary<AudioClip, List<float>>();
}
