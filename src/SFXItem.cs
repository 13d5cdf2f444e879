/*
 * A pooled, positioned sound voice owned by SFXManager. PlaySound activates the object, places it
 * and starts its AudioSource. Update then follows an optional associated object. Once playback
 * stops or that object is deactivated, FinishSound disables the item and returns it to the
 * manager's inactive list.
 */
using UnityEngine;

public class SFXItem : MonoBehaviour
{
    //---------------------------------

    private AudioSource audioSource = null;
    private SFXManager manager = null;
    private GameObject associatedObj;
    private float defaultPitch = 1.0f;

    //---------------------------------

    public AudioSource Source {
        get {
            return audioSource;
        }
    }

    public SFXManager Manager {
        get {
            return manager;
        }
        set {
            manager = value;
        }
    }

    //---------------------------------
    // MonoBehaviour
    // 
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null) {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }
    
    /// <summary>
    /// Runs only while the object is active, that is between PlaySound and FinishSound.
    /// </summary>
    void Update()
    {
        if (!audioSource.isPlaying) {
            FinishSound();
        } else if (associatedObj != null) {
            // Sometimes an associated object gets deleted without letting the SFX item know...
            if (!associatedObj.activeInHierarchy) {
                FinishSound();
            } else {
                // Following the object each frame keeps the sound on a moving source; a destroyed
                // object reads as null under Unity's comparison, so the sound then stays at its
                // last position.
                transform.position = associatedObj.transform.position;
            }
        }
    }

    //---------------------------------

    public void FinishSound()
    {
        gameObject.SetActive(false);
        // Manager must be assigned before the sound ends; SFXManager sets it when creating the
        // item.
        manager.MarkAsInactive(this);
        associatedObj = null;
    }

    //---------------------------------

    public void PlaySound(AudioClip clip, float volume, Transform trans)
    {
        PlaySound(clip, volume, 1.0f, trans.position, trans.rotation, null);
    }
    public void PlaySound(AudioClip clip, float volume, Vector3 pos)
    {
        PlaySound(clip, volume, 1.0f, pos, Quaternion.identity, null);
    }
    public void PlaySound(AudioClip clip, float volume, Vector3 pos, Quaternion rot)
    {
        PlaySound(clip, volume, 1.0f, pos, rot, null);
    }

    public void PlaySound(AudioClip clip, float volume, float pitch, Vector3 pos, Quaternion rot)
    {
        PlaySound(clip, volume, pitch, pos, rot, null);
    }
    public void PlaySound(AudioClip clip, float volume, float pitch, Vector3 pos, Quaternion rot, GameObject associatedObj)
    {
        gameObject.SetActive(true);
        this.associatedObj = associatedObj;

        transform.position = pos;
        transform.rotation = rot;

        // Start runs only before the first Update after activation, so a sound played in the same
        // call that activates the item can arrive before Start has stored the source.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        // Keeping the base pitch lets SetPitchFactor scale it without compounding: base 1.2 with
        // factor 0.5 gives 0.6, and factor 1 restores 1.2.
        defaultPitch = pitch;

        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.loop = false;
        audioSource.pitch = pitch;
        audioSource.Play();
    }

    public void SetPitchFactor(float pitchFactor)
    {
        audioSource.pitch = defaultPitch * pitchFactor;
    }

}
