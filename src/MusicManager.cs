/*
 * Plays background music through a singleton that persists across scenes. Start builds the audio
 * sources and a list of chapter songs. It then starts a coroutine that, once a second, plays
 * another song when the main source has stopped and music is not paused. PlayMenuTheme and
 * PlayGameTheme choose what plays now, and PlayRandomSong decides what follows by mixing the
 * chapter song with random picks.
 */
#define DEBUG

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------------------

public class MusicManager : MonoBehaviour
{
public UnityEngine.AudioClip[] chapterClips = new UnityEngine.AudioClip[GameConstants.NumChapters];
    public float musicMasterVolume = 1.0f;

    // Menu clips
    public UnityEngine.AudioClip[] menuClips;

    //---------------------------------

    private UnityEngine.AudioSource[] audioSources = new UnityEngine.AudioSource[2];
    private int mainAudioSource = 0;
    private List<UnityEngine.AudioClip> allSongs = new List<UnityEngine.AudioClip>(GameConstants.NumChapters);
    private int currChapter = -1;
    private bool paused = false;
    private int songsInChapter = 0;

    /// <summary>
    /// User volume from the options; the level applied to the sources is this times
    /// musicMasterVolume, e.g. 0.5 * 0.8 = 0.4.
    /// </summary>
    private float volume = 0.5f;

    //---------------------------------

    private static MusicManager instance = null;
    public static MusicManager Instance {
        get {
            return instance;
        }
    }

    public float Volume {
        get {
            return volume;
        }

        set {
            volume = value;
            for (int i = 0; i < audioSources.Length; ++i) {
                audioSources[i].volume = (musicMasterVolume * value);
            }
        }
    }

    public bool Paused {
        get {
            return paused;
        }
    }

//---------------------------------------------------------------------
// MonoBehaviour
// 
void Start()
{
    // The first instance to start survives scene loads; any later copy destroys its own object and
    // skips all setup.
    if (instance != null && instance != this) {
        Destroy (gameObject);
        return;
    } else {
        instance = this;
        DontDestroyOnLoad(gameObject);  	
    }

    // Retrieve values
    UserInfo info = GameSetupInfo.Instance.userInfo;
    if (info != null && info.optionsInfo != null)
        volume = info.optionsInfo.MusicVolume;

    GameObject sourceObj1 = new GameObject("Music Source 1");
    sourceObj1.transform.parent = transform;
    GameObject sourceObj2 = new GameObject("Music Source 2");
    sourceObj2.transform.parent = transform;
    audioSources[0] = sourceObj1.AddComponent<UnityEngine.AudioSource>();
    audioSources[1] = sourceObj2.AddComponent<UnityEngine.AudioSource>();

    for (int i = 0; i < audioSources.Length; ++i) {
        audioSources[i].bypassEffects = true;
        audioSources[i].bypassReverbZones = true;
        audioSources[i].dopplerLevel = 0.0f;
        // Looping is off so a finished song leaves the source stopped, which is what the checking
        // coroutine reacts to.
        audioSources[i].loop = false;
        audioSources[i].rolloffMode = UnityEngine.AudioRolloffMode.Linear;
        audioSources[i].minDistance = 1000.0f;
        audioSources[i].maxDistance = 2000.0f;
        audioSources[i].spatialBlend = 0.0f;
        audioSources[i].volume = (volume * musicMasterVolume); 
    }

    // Load clips based on chapter
    for (int i = 0; i < chapterClips.Length; ++i) {
        // Empty chapter slots are skipped, so the random pool holds only assigned chapter songs.
        if (chapterClips[i] != null) {
            allSongs.Add(chapterClips[i]);
        }
    }

    StartCoroutine(CheckSongEnds());
}

//---------------------------------------------------------------------

public void PlayMenuTheme()
{
    paused = false;
    audioSources[mainAudioSource].Stop();

    // With no menu clips the source stays stopped, so the checking coroutine starts a random song
    // within about a second.
    if (menuClips.Length > 0) {
        int index = Random.Range(0, menuClips.Length);
        audioSources[mainAudioSource].volume = (volume * musicMasterVolume);
        audioSources[mainAudioSource].clip = menuClips[index];
        audioSources[mainAudioSource].Play();
    }
}

//---------------------------------------------------------------------

public void PlayGameTheme(string levelName)
{
    paused = false;
    
    // Get the chapter number
    bool chapterChanged = false;
    if (levelName.Length > 0) {
        int chapter = -1;
        // The chapter is the first character of the level name read as a 1-based digit, so a name
        // starting with '3' gives index 2; a non-digit first character leaves chapter and music
        // untouched.
        if (int.TryParse(levelName.Substring(0, 1), out chapter)) {
            --chapter;
            // Entering another level of the same chapter keeps the current song playing instead of
            // restarting it.
            if (currChapter != chapter) {
                chapterChanged = true;
                currChapter = chapter;
            }
        }
    }

    // Start the song
    if (chapterChanged && chapterClips[currChapter] != null) {
        audioSources[mainAudioSource].Stop();
        audioSources[mainAudioSource].volume = (musicMasterVolume * volume);
        audioSources[mainAudioSource].clip = chapterClips[currChapter];
            audioSources[mainAudioSource].Play();
        // With the counter at zero, the end of this song makes PlayRandomSong count 1 and replay
        // the chapter song.
        songsInChapter = 0;
    }
}

//---------------------------------------------------------------------

private void PlayRandomSong()
{
    paused = false;

    ++songsInChapter;

    // Stop last song
    audioSources[mainAudioSource].Stop();

    // Counts 1, 4, 7 and so on play the chapter song, and the rest play a random entry of
    // allSongs, so the chapter theme returns every third song.
    UnityEngine.AudioClip clip = null;
    // Play the chapter song...
    if (((songsInChapter % 3) == 1) && currChapter >= 0 && chapterClips[currChapter] != null) {
            clip = chapterClips[currChapter];
    } else if (allSongs.Count > 0) {
        // If not, random!
        clip = allSongs[Random.Range(0, allSongs.Count)];
    }

    audioSources[mainAudioSource].volume = (musicMasterVolume * volume);
    audioSources[mainAudioSource].clip = clip;
    audioSources[mainAudioSource].Play();
}

//---------------------------------------------------------------------

public void PauseMusic()
{
    // The paused flag stops the coroutine from treating the paused source as finished and
    // replacing the song.
    paused = true;
    audioSources[mainAudioSource].Pause();
}

//---------------------------------------------------------------------

public void ResumeMusic()
{
    paused = false;
    audioSources[mainAudioSource].Play();
}

//---------------------------------------------------------------------

private IEnumerator CheckSongEnds()
{
    while (true) {
        if ((!audioSources[mainAudioSource].isPlaying) && (!paused)) {
            PlayRandomSong();
        }
        // Polling once a second means up to about a second of silence between songs.
        yield return new WaitForSeconds(1.0f);
    }
}

//---------------------------------------------------------------------
}
