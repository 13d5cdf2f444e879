/*
 * Stores the music and sound-effect volumes. Each setter forwards the new value to the music
 * manager or the tracked SFX manager when one exists. Deserialize goes through these setters, so
 * loading saved options also applies them.
 */
using System;

public class OptionsInfo : ISerializable
{
    private float musicVolume = 0.5f;
    public float MusicVolume
    {
        get { return musicVolume; }
        set
        {
            musicVolume = value;
            MusicManager musicMgr = MusicManager.Instance;
            if (musicMgr != null)
            {
                musicMgr.Volume = value;
            }
        }
    }

    private float sfxVolume = 0.5f;
    public float SFXVolume
    {
        get { return sfxVolume; }
        set
        {
            sfxVolume = value; 
            SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
            if (sfxManager)
            {
                sfxManager.volume = value;
            }
        }
    }

    //--------------------------------------
    // Serializable Interface Methods
    //--------------------------------------

    public virtual void Serialize(IBasicSerializer serializer, string attribName)
    {
        serializer.StartObject(attribName);

        serializer.Serialize("musicVolume", musicVolume);
        serializer.Serialize("sfxVolume", sfxVolume);

        serializer.EndObject(attribName);
    }

    public virtual bool Deserialize(IBasicDeserializer deserializer)
    {
        bool success = true;

        // aux starts at the current value and is passed by ref. Whatever it holds after the call
        // goes through the setter, even when the call reports failure.
        float aux = musicVolume;
        success = deserializer.Deserialize("musicVolume", ref aux) && success;
        MusicVolume = aux;

        aux = sfxVolume;
        success = deserializer.Deserialize("sfxVolume", ref aux) && success;
        SFXVolume = aux;
        
        return success;
    }
}
