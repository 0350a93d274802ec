/*
 * Plays background music picked at random from a playlist tied to the current global state, using
 * BaseAudioController's audioDictionary and playback. Each state activation rebuilds the playlist.
 * It then starts a new random track, unless the track already playing is also in the new state's
 * list; the preloader state always starts a new one. When a track ends, PlayAudio's callback and
 * OnAudioEnded both lead back to PlayRandomMusicByScene, so playback chains from one track to the
 * next. Volume follows the gamer settings, scaled by transient changes and lowered on the stage
 * results screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static GameEntities;
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class MusicController : BaseAudioController
{
    /// <summary>
    /// Set by PrepareMusic once a playlist has been built; until then PlayRandomMusicByScene does
    /// nothing.
    /// </summary>
    private bool initialized = false;

    public static bool MusicEnabled
    {
        get { return instance.audioEnabled; }
    }

    /// <summary>
    /// Limit on the random draws that try to avoid repeating prevMusicId before falling back to any
    /// track.
    /// </summary>
    private const int MAX_ATTEMPTS_TO_FIND_NEXT_MUSIC = 10000;
    /// <summary>
    /// Id of the last track picked by the avoid-repeat loop; it is -1 before the first pick.
    /// </summary>
    private long prevMusicId = -1;
    
    private AudioEntity currentMusic = null;
    private GlobalSequence.GlobalStateIds currentMusicGlobalState;

    private static MusicController instance = null;

    void Awake()
    {
        instance = this;

        usePool = false;
       
        DontDestroyOnLoad(this);

        SubscribeToEvents();
	}

    void OnDestroy()
    {
        UnsubscribeToEvents();
    }

    void SubscribeToEvents()
    {
        // Removing first keeps a repeated call from attaching each handler twice; removing a
        // handler that is not attached does nothing.
        UnsubscribeToEvents();

        GlobalSequenceController.OnStateActivated += OnStateActivated;
        TransientController.OnTransientChanged += OnTransientChanged;
        StageController.OnStageStatusChanged += OnStageStatusChanged;
    }

    void UnsubscribeToEvents()
    {
        GlobalSequenceController.OnStateActivated -= OnStateActivated;
        TransientController.OnTransientChanged -= OnTransientChanged;
        StageController.OnStageStatusChanged -= OnStageStatusChanged;
    }

    void OnStateActivated(GlobalSequence.GlobalStateIds globalState)
    {
        // The playlist is always rebuilt, even when the current track keeps playing.
        BuildMusicByGlobalState(GlobalSequenceController.currentState.id);

        if (globalState == GlobalSequence.GlobalStateIds.PRELOADER)
        {
            PlayRandomMusicByScene();
        }
        else
        {
            bool needNewMusic = true;

            if (currentMusic != null)
            {
                List<MusicEntity> newMusicList = GameDictionaries.GetMusicByGlobalState(globalState);

                foreach (MusicEntity music in newMusicList)
                {
                    // The current track is kept only when both its Id and its Name match an entry
                    // in the new state's list.
                    if (music.Id.Equals(currentMusic.Id) && music.Name.Equals(currentMusic.Name))
                        needNewMusic = false;
                }
            }

            if (needNewMusic)
            {
                PlayRandomMusicByScene();
            }
        }
    }

    void OnTransientChanged(float value)
    {
        if (!GamerController.gamer.GamerSettings.MusicEnabled)
        {
            return;
        }

        float musicVolume = GamerController.gamer.GamerSettings.MusicVolume;
        // The transient value scales the stored music volume. For example, volume 0.8 with value
        // 0.5 gives 0.4, which SetVolume then clamps to the range 0 to 1.
        SetVolume(musicVolume * value);
    }

    void OnStageStatusChanged(EStageStatus prevStatus, EStageStatus newStatus)
    {
        if (!GamerController.gamer.GamerSettings.SoundEnabled)
        {
            return;
        }

        if (!GamerController.gamer.GamerSettings.MusicEnabled)
        {
            return;
        }

        float musicVolume = GamerController.gamer.GamerSettings.MusicVolume;

        // Going from an active stage to results caps music at the sound volume times
        // StageResultMusicVolumePercent. For example, music 0.8, sound 1.0 and percent 0.5 give
        // min(0.8, 0.5) = 0.5. Any other change restores the stored music volume if it differs.
        if (prevStatus == EStageStatus.ACTIVE && newStatus == EStageStatus.RESULTS)
        {
            float soundVolume = GamerController.gamer.GamerSettings.SoundVolume;
            SetVolume(Mathf.Min(musicVolume, soundVolume * GameDictionaries.GlobalSettings.StageResultMusicVolumePercent));
        }
        else if (!musicVolume.Equals(audioVolume))
        {
            SetVolume(musicVolume);
        }
    }

    //---------------------------------------------------------------------------------------------
    void PlayRandomMusicByScene()
    {
        if (initialized)
        {
            // Stops everything already playing before the next pick, so only one track sounds at a
            // time.
            StopAllAudio();

            // play random music
            AudioEntity music = GetNextRandomMusic();

            // An empty playlist yields null; then nothing plays and currentMusic keeps its old
            // value.
            if (music == null)
            {
                Debug.LogWarning("MusicController.PlayRandomMusicByScene nextMusic is null for globalState = " + GlobalSequenceController.currentState.id);
                return;
            }

            PlayAudio(music.Name, PlayRandomMusicByScene);

            currentMusic = music;
            currentMusicGlobalState = GlobalSequenceController.currentState.id;
        }
    }

    private AudioEntity GetNextRandomMusic()
    {
        // Draws random entries until one has an Id that differs from prevMusicId, then updates
        // prevMusicId to that Id.
        if (audioDictionary.Count == 0)
        {
            return null;
        }

        int attemprs = 0;
        AudioEntity nextMusic = null;
        
        while (nextMusic == null && attemprs < MAX_ATTEMPTS_TO_FIND_NEXT_MUSIC)
        {
            int randomIndexNextMusic = UnityEngine.Random.Range(0, audioDictionary.Count);
            AudioEntity tempNextMusic = audioDictionary.Values.ToList()[randomIndexNextMusic];

            if (tempNextMusic.Id != prevMusicId)
            {
                nextMusic = tempNextMusic;
                Debug.Log(string.Format("MusicController.GetNextRandomMusic prevMusicId = {0}, nextMusicId = {1}, attempts = {2}", prevMusicId, tempNextMusic.Id, attemprs));
                prevMusicId = tempNextMusic.Id;
            }

            attemprs++;
        }

        // Reached only when every draw matched prevMusicId, for example with a one-track playlist
        // whose track just played. Then any entry is returned, and prevMusicId stays unchanged.
        if (nextMusic == null && attemprs == MAX_ATTEMPTS_TO_FIND_NEXT_MUSIC)
        {
            int randomIndexNextMusic = UnityEngine.Random.Range(0, audioDictionary.Count);
            nextMusic = audioDictionary.Values.ToList()[randomIndexNextMusic];
        }

        return nextMusic;
    }
    
    private void PrepareMusic(List<MusicEntity> musicList)
    {
        // A null list leaves the previous playlist and the initialized flag as they were.
        if (musicList == null)
            return;

        audioDictionary.Clear();
        
        foreach (MusicEntity music in musicList)
        {
            try
            {
                // Entries are keyed by Name, so a second entry with the same name is logged and
                // skipped, and the first one stays.
                if (!audioDictionary.ContainsKey(music.Name))
                {
                    audioDictionary.Add(music.Name, music);
                }
                else
                {
                    Debug.LogError(string.Format("musicDictionary already contains dublicate of soundName = {0}", music.Name));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("musicDictionary internal error with Id = {0}, Name = {1}", music.Id, music.Name) + Environment.NewLine + ex.ToString());
            }

            FillAudioNames();
        }

        // Set even when the list was empty; in that case later picks return null.
        initialized = true;
        
        Debug.Log(string.Format("MusicController listened musicDictionary count = {0}", audioDictionary.Count));
    }

    private void BuildMusicByGlobalState(GlobalSequence.GlobalStateIds globalState)
    {
        Debug.Log("MusicController.BuildMusicByGlobalState trying build music library for globalState = " + globalState);
        PrepareMusic(GameDictionaries.GetMusicByGlobalState(globalState));
    }

    private void BuildMusic()
    {
        PrepareMusic(GameDictionaries.GetAllDictionaryObjects<long, MusicEntity>());
    }

    public static void SetVolume(float value)
    {
        // Clamped into the range 0 to 1, so 1.3 becomes 1 and -0.2 becomes 0.
        instance.audioVolume = Mathf.Clamp01(value);
    }

    public static void SetEnabled(bool value)
    {
        instance.audioEnabled = value;

        // Enabling starts a new random track only when audioQueue is empty, so current playback is
        // not interrupted.
        if (value && instance.audioQueue.Count == 0)
        {
            instance.PlayRandomMusicByScene();
        }
    }

    protected override void OnAudioEnded()
    {
        PlayRandomMusicByScene();
    }
}
