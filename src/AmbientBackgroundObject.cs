/*
 * Drives a looping ambient sound whose volume fades with the player's distance from this object
 * and is scaled by the global sound settings. Awake caches the global enabled flag and volume and
 * subscribes to their change events, and each FixedUpdate recomputes the volume from the current
 * distance.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(AudioSource))]
public class AmbientBackgroundObject : MonoBehaviour 
{
    [SerializeField] 
    private float radius = 0f;
    
    [NonSerialized] private bool globalEnabled = false;
    [NonSerialized] private float globalVolume = 0f;

    private void SubscribeToEvents()
    {
        // Removing the handlers first keeps them from being attached twice if this runs again.
        UnsubscribeToEvents();

        SoundController.OnSoundEnabledChanged += OnSoundEnabledChanged;
        SoundController.OnSoundVolumeChanged += OnSoundVolumeChanged;
    }

    private void UnsubscribeToEvents()
    {
        SoundController.OnSoundEnabledChanged -= OnSoundEnabledChanged;
        SoundController.OnSoundVolumeChanged -= OnSoundVolumeChanged;
    }

    private void Awake()
    {
        // Without a clip the object neither subscribes nor loops, so the cached global flag stays
        // false and FixedUpdate keeps setting zero.
        if (audio == null || audio.clip == null) return;

        SubscribeToEvents();

        globalEnabled = SoundController.SoundEnabled;
        globalVolume = SoundController.SoundVolume;

        // Starts silent so that the first FixedUpdate sets the real level.
        audio.volume = 0f;
        audio.loop = true;
    }

    private void OnDestroy()
    {
        UnsubscribeToEvents();
    }

    private void FixedUpdate()
    {
        float volumeCoeff = CalculateVolumeCoeff();
        float newVolume = globalEnabled ? (globalVolume * volumeCoeff) : 0f;
        SetAmbientVolume(newVolume);
    }

    private float CalculateVolumeCoeff()
    {
        if (GamerController.gamer == null || GamerController.gamer.GamerScript == null) return 0f;

        float dist = Vector3.Distance(transform.position, GamerController.gamer.GamerScript.Position);

        // Volume falls linearly from full at the object's position to silent at radius and beyond;
        // with radius 10 and the player 4 units away, the coefficient is 1 - 0.4 = 0.6.
        return Mathf.Clamp01(1 - (dist / radius));
    }

    private void SetAmbientVolume(float value)
    {
        if (audio == null || audio.clip == null) return;

        audio.volume = value;
    }

    private void OnSoundEnabledChanged(bool value)
    {
        globalEnabled = value;
    }

    private void OnSoundVolumeChanged(float value)
    {
        globalVolume = value;
    }
}
