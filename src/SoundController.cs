/*
 * Acts as a single, scene-persistent sound component reached through static methods, which forward
 * play, stop and lookup calls to the stored instance. When global settings load, it rebuilds a
 * name-keyed dictionary of sound entities from the game dictionaries. Stage end and retry events
 * trigger fixed sound names. Enabled and volume changes handled by the base class are re-raised as
 * static events for listeners.
 */
using static GameEntities;
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundController : BaseAudioController
{
    public static Action<bool> OnSoundEnabledChanged;
    public static Action<float> OnSoundVolumeChanged;

    /// <summary>
    /// Assigned in Awake; StopSound, PlaySound, PlaySoundSingle and ContainsSound return early
    /// while it is still null.
    /// </summary>
    static SoundController instance = null;

    public static bool SoundEnabled { get { return instance.audioEnabled; } }

    public static float SoundVolume { get { return instance.audioVolume; } }

    void Awake()
    {
        // Setting the instance here lets the static methods reach this component, and
        // DontDestroyOnLoad keeps it alive across scene loads.
        instance = this;
        usePool = true;
        DontDestroyOnLoad(this);
        SubscribeToEvents();
    }

    void OnDestroy()
    {
        UnsubscribeToEvents();
    }

    protected override void ChangeEnabledInQueue()
    {
        base.ChangeEnabledInQueue();
        // Raised after the base handling, passing the current audioEnabled value to listeners.
        if (OnSoundEnabledChanged != null) OnSoundEnabledChanged(audioEnabled);
    }

    protected override void ChangeVolumeInQueue()
    {
        base.ChangeVolumeInQueue();
        if (OnSoundVolumeChanged != null) OnSoundVolumeChanged(audioVolume);
    }

    void SubscribeToEvents()
    {
        // Removing the handlers first keeps a repeated call from attaching each handler twice.
        UnsubscribeToEvents();
        GlobalSettingsController.OnSettingsLoaded += OnSettingsLoaded;
        StageController.OnStageEnded += OnStageEnded;
        StageController.OnStageRetry += OnStageRetried;
    }

    void UnsubscribeToEvents()
    {
        GlobalSettingsController.OnSettingsLoaded -= OnSettingsLoaded;
        StageController.OnStageEnded -= OnStageEnded;
        StageController.OnStageRetry -= OnStageRetried;
    }

    public static void SetVolume(float value)
    {
        // Clamps the value to the range 0 to 1, so 1.4 becomes 1 and -0.2 becomes 0.
        instance.audioVolume = Math.Max(0, Math.Min(value, 1));
    }

    public static void SetEnabled(bool value)
    {
        instance.audioEnabled = value;
    }

    void OnStageEnded(StageResult result)
    {
        // Any result type other than WIN plays the failure sound.
        if (result.Type == StageResult.StageResultType.WIN)
            PlayAudio("stage_completed", null, null);
        else
            PlayAudio("stage_failed", null, null);
    }

    void OnStageRetried()
    {
        PlayAudio("stage_retried", null, null);
    }

    public static void StopSound(string soundName, object owner)
    {
        if (instance == null) return;
        instance.StopAudio(soundName, owner);
    }

    public static void PlaySound(string soundName, Action onEnded = null, object owner = null)
    {
        if (instance == null) return;
        instance.PlayAudio(soundName, onEnded, owner);
    }

    public static void PlaySoundSingle(string soundName, Action onEnded = null, object owner = null)
    {
        if (instance == null) return;
        instance.PlayAudioSingle(soundName, onEnded, owner);
    }

    public static bool ContainsSound(string soundName)
    {
        if (instance == null) return false;
        return instance.audioDictionary.ContainsKey(soundName);
    }

    public static void PlaySoundByRoutedEvent(RoutedEvent ev, Action onEnded = null)
    {
        // Nothing plays when no sound entity is mapped to the event.
        var soundEntity = GameDictionaries.GetSoundEntityByRoutedEvent(ev);

        if (soundEntity != null)
            instance.PlayAudioSingle(soundEntity.Name, onEnded, null);
    }

    void OnSettingsLoaded()
    {
        BuildSounds();
    }

    void BuildSounds()
    {
        // Clearing first makes each settings load rebuild the dictionary from scratch.
        audioDictionary.Clear();
        List<GameEntities.SoundEntity> soundList = GameDictionaries.GetAllDictionaryObjects<long, GameEntities.SoundEntity>();

        foreach (var soundEntity in soundList)
        {
            try
            {
                // The first entity with a given name is kept, and later duplicates are only
                // logged.
                if (!audioDictionary.ContainsKey(soundEntity.Name))
                {
                    audioDictionary.Add(soundEntity.Name, soundEntity);
                }
                else
                    Debug.LogError(String.Format("soundDictionary already contains dublicate of soundName = {0}", soundEntity.Name));
            }
            catch (Exception e)
            {
                // A failure on one entity is logged with its Id and Name, and the loop moves on to
                // the next entity.
                Debug.LogError(String.Format("soundDictionary internal error with Id = {0}, Name = {1}", soundEntity.Id, soundEntity.Name) + Environment.NewLine + e.ToString());
            }

            FillAudioNames();
        }

        Debug.Log(String.Format("SoundController listened soundDictionary count = {0}", audioDictionary.Count));
    }
}
