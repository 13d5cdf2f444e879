/*
 * Plays short sound effects from a fixed pool of SFXItem voices. Start creates poolSize disabled
 * child objects, each with a configured AudioSource. PlaySound refuses when the pool is empty, the
 * clip is null or the clip played too often recently. Otherwise it moves a free item to the active
 * list, plays it and records the play in an SFXPlayHistoric. Items come back through
 * MarkAsInactive when they finish, and a global pitch factor is pushed to every active item.
 */
using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------------

public class SFXManager : MonoBehaviour
{
    /// <summary>
    /// Per-clip throttling: at most maxInstances plays of sound within time seconds; clips without
    /// an entry use the default limits.
    /// </summary>
    [System.Serializable]
    public class SoundTimeRestrictions {
        public AudioClip sound = null;
        public float time = 0.25f;
        public int maxInstances = 2;
    };

    public SoundTimeRestrictions[] customRestrictions;

    //---------------------------------

    public int poolSize = 20;
    public float volume = 1.0f;
    public int defaultMaxSoundsInTime = 2;
    public float defaultTimeForMaxSounds = 0.25f;
   
    //---------------------------------

    private List<SFXItem> inactiveItems = null;
    private List<SFXItem> activeItems = null;
    private SFXPlayHistoric historic = new SFXPlayHistoric();

    private float pitchFactor = 1.0f; 
    public float PitchFactor { 
        get {
            return pitchFactor;
        }
        set {
            SetPitchFactor(value);
        }
    }

    //---------------------------------

    void Awake()
    {
        ObjectTracker.RegisterObject<SFXManager>(this);
    }

    void OnDestroy()
    {
        ObjectTracker.UnregisterObject<SFXManager>(this);
    }
   
    void Start()
    {
        // Replaces the inspector volume with the user's SFX option.
        volume = GameSetupInfo.Instance.userInfo.optionsInfo.SFXVolume;
        inactiveItems = new List<SFXItem>(poolSize);
        activeItems = new List<SFXItem>(poolSize);

        for (int i = 0; i < poolSize; ++i) {
            GameObject itemObj = new GameObject("sfxAudio" + i.ToString());
            itemObj.transform.parent = transform;
            AudioSource source = itemObj.AddComponent<AudioSource>();
            source.clip = null;
            source.playOnAwake = false;
            source.volume = 1.0f;
            source.minDistance = 50.0f;
            source.maxDistance = 250.0f;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.dopplerLevel = 0.0f;

            SFXItem item = itemObj.AddComponent<SFXItem>();
            item.Manager = this;
            inactiveItems.Add(item);

            // Items start disabled so their Update does not run until PlaySound activates them.
            itemObj.SetActive(false);
        }
    }

    //---------------------------------

    public SFXItem PlaySound(AudioClip clip, float volume, float pitch,Vector3 pos, Quaternion rot, GameObject associatedObj)
    {
        // Returns null instead of taking over a playing voice, so callers get no item while all
        // poolSize voices are busy.
        if (inactiveItems.Count == 0 || clip == null) {
            return null;
        }

        if (!CanPlaySound(clip)) {
            // Throttling is ON
            return null;
        }

        // Get a free sfx item
        int index = inactiveItems.Count - 1;
        // Taking the last element avoids shifting the rest of the list on removal.
        SFXItem item = inactiveItems[index];
        inactiveItems.RemoveAt(index);
        activeItems.Add(item);

        // Play it!
        float realVolume = Mathf.Clamp01(volume * this.volume);
        item.PlaySound(clip, realVolume, pitch, pos, rot, associatedObj);
        // Must follow PlaySound, which stores the base pitch that the factor multiplies.
        item.SetPitchFactor(pitchFactor);
        
        // Mark it in the historic!
        historic.SoundPlayed(clip);

        return item;
    }

    public SFXItem PlaySound(AudioClip clip, float volume, float pitch, Vector3 pos, Quaternion rot)
    {
        return PlaySound(clip, volume, pitch, pos, rot, null);
    }

    public SFXItem PlaySound(AudioClip clip, float volume, Vector3 pos, Quaternion rot)
    {
        return PlaySound(clip, volume, 1.0f, pos, rot, null);
    }

    public SFXItem PlaySound(AudioClip clip, float volume, Transform trans)
    {
        return PlaySound(clip, volume, 1.0f, trans.position, trans.rotation, null);
    }

    public SFXItem PlaySound(AudioClip clip, float volume, Vector3 pos)
    {
        return PlaySound(clip, volume, 1.0f, pos, Quaternion.identity, null);
    }
    public SFXItem PlaySound(AudioClip clip, float volume, Vector3 pos, GameObject associatedObj)
    {
        return PlaySound(clip, volume, 1.0f, pos, Quaternion.identity, associatedObj);
    }

    //---------------------------------

    public void MarkAsInactive(SFXItem item)
    {
        activeItems.Remove(item);
        inactiveItems.Add(item);
    }

    public void SetPitchFactor(float factor)
    {
        // Only active items are updated; inactive ones receive the current factor when PlaySound
        // reuses them.
        if (pitchFactor != factor) {
            pitchFactor = factor;
            for (int i = 0; i < activeItems.Count; ++i) {
                activeItems[i].SetPitchFactor(pitchFactor);
            }
        }
    }

    //---------------------------------
    // Auxiliary methods
    // 

    private bool CanPlaySound(AudioClip sound)
    {
        int maxSounds = 0;
        float time = defaultTimeForMaxSounds;
        // The out parameters overwrite both initial values.
        GetTimeRestrictionParams(sound, out maxSounds, out time);
        return historic.CanPlaySound(sound, maxSounds, time);
    }

    private void GetTimeRestrictionParams(AudioClip sound, out int maxSounds, out float time)
    {
        maxSounds = defaultMaxSoundsInTime;
        time = defaultTimeForMaxSounds;

        for (int i = 0; i < customRestrictions.Length; ++i) {
            // The first entry for the clip wins; later duplicates are ignored.
            if (customRestrictions[i].sound == sound) {
                maxSounds = customRestrictions[i].maxInstances;
                time = customRestrictions[i].time;
                break;
            }
        }        
    }
}
