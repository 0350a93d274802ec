/*
 * Plays named sounds by instantiating the prefab of an AudioEntity, either from PoolController or
 * with Instantiate. Each playing AudioSource is held in audioQueue with an absolute expiry time.
 * FixedUpdate removes expired holders, calling their end callback and then releasing or destroying
 * the object. Subclasses fill audioDictionary and set audioEnabled and audioVolume, whose setters
 * push the effective volume to every queued source; owners let callers stop only their own sounds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BaseAudioController : MonoBehaviour 
{
	/// <summary>
	/// Chooses between pooling and Instantiate/Destroy; objects are released the same way, so this
	/// must not change while sounds are queued.
	/// </summary>
	protected bool usePool = false;
	
	public string[] audioNames = null;
	protected Dictionary<string, GameEntities.AudioEntity> audioDictionary = new Dictionary<string, GameEntities.AudioEntity>();
	protected List<AudioHolder> audioQueue = new List<AudioHolder>();
	
	private bool _audioEnabled = true;
	private float _audioVolume = 0.5f;
	protected bool audioEnabled
	{
		get { return _audioEnabled; }
		set
		{
			_audioEnabled = value;
			ChangeEnabledInQueue();
		}
	}
	
	protected float audioVolume
	{
		get { return _audioVolume; }
		set
		{
			_audioVolume = value;
			ChangeVolumeInQueue();
		}
	}
	
	protected class AudioHolder
	{
		public object owner { get; private set; }
		public string audioName { get; private set; }
		public AudioSource audio { get; private set; }
		public System.Action onAudioEnded { get; private set; }
		
		/// <summary>
		/// Absolute Time.time at which the holder expires.
		/// </summary>
		private float timeToDestroy;
		public AudioHolder(object owner, string audioName, AudioSource audio, float timeToDestroy, System.Action onAudioEnded)
		{
			this.owner = owner;
			this.audioName = audioName;
			this.audio = audio;
			this.timeToDestroy = timeToDestroy;
			this.onAudioEnded = onAudioEnded;
		}
		
		public bool Valid
		{
			get { return Time.time < timeToDestroy; }
		}
	}
	
	
	
	private void FixedUpdate()
	{
		// Expired holders are collected first because removing them while iterating audioQueue
		// would throw.
		List<AudioHolder> removeQueue = new List<AudioHolder>();
		
		foreach (AudioHolder holder in audioQueue)
		{
			if (!holder.Valid) removeQueue.Add(holder);
		}
		
		for (int i = 0; i < removeQueue.Count; i++)
		{
			AudioHolder holder = removeQueue[i];
			// The end callback runs before the object is released or destroyed.
			if (holder.onAudioEnded != null) holder.onAudioEnded();
			RemoveAudioFromQueue(removeQueue[i]);
		}
	}
	
	public GameEntities.AudioEntity GetAudioEntityByName(string name)
	{
		return audioDictionary.ContainsKey(name) ? audioDictionary[name] : null;
	}

	protected void StopAudio(string audioName, object owner)
	{
		if (string.IsNullOrEmpty(audioName)) return;
		List<AudioHolder> audios = audioQueue.FindAll( (x) => { return x.audioName == audioName; } );
		foreach (AudioHolder holder in audios)
		{
			// Only sounds with the same owner are stopped; a null owner matches sounds queued with
			// a null owner.
			if (object.Equals(holder.owner, owner))
			{
				RemoveAudioFromQueue(holder);
			}
		}
	}
	
	protected void PlayAudioSingle(string audioName, System.Action onAudioEnded = null, object owner = null)
	{
		if (string.IsNullOrEmpty(audioName)) return;
		// Skipped if any sound with this name is queued, whatever its owner.
		bool isQueued = audioQueue.Exists( (x) => { return x.audioName == audioName; } );
		if (!isQueued) PlayAudio(audioName, onAudioEnded, owner);
	}
	
	protected void PlayAudio(string audioName, System.Action onAudioEnded = null, object owner = null)
	{
		if (string.IsNullOrEmpty(audioName)) return;
		// When audio is disabled nothing plays, and onAudioEnded is never called.
		if (audioEnabled)
		{
			GameEntities.AudioEntity audioEntity = GetAudioEntityByName(audioName);
			if (audioEntity != null)
			{
				// A negative length is treated as 0, and 0 means the clip's own length is used; a
				// length of 2.5 expires the sound 2.5 s after it starts.
				float audioClipLength = Mathf.Max(0f, audioEntity.Length);
				Object prefab = AssetController.Load(audioEntity.PrefabName);
				if (prefab != null)
				{
					GameObject go = usePool ? PoolController.GetInstance(prefab, Vector3.zero, Quaternion.identity) : (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
					AudioSource audio = SetupAndGetAudioSource(go);
					if (audio != null)
					{
						if (!audioClipLength.Equals(0f))
						{
							AddAudioToQueue(owner, audioName, audio, audioClipLength, onAudioEnded);
						}
						else
						{
							AddAudioToQueue(owner, audioName, audio, onAudioEnded);
						}
					}
					else
					{
						// A prefab without a usable AudioSource is returned to the pool or
						// destroyed rather than left in the scene.
						if (usePool)
						{
							PoolController.Release(go);
						}
						else
						{
							Destroy(go);
						}
						Debug.LogError(string.Format("{0}.PlaySound = audioSource is null for sound = {1}", GetType(), audioEntity.Name));
					}
				}
			}
			else
			{
				Debug.LogError("Can't find audioSource for audioName " + audioName);
			}
		}
	}
	
	protected void StopAllAudio()
	{
		// The list is copied because RemoveAudioFromQueue changes audioQueue.
		List<AudioHolder> list = audioQueue.ToList();
		for (int i = 0; i < list.Count; i++)
		{
			RemoveAudioFromQueue(list[i]);
		}
	}
	
	protected virtual void ChangeEnabledInQueue()
	{
		foreach (AudioHolder holder in audioQueue)
		{
			// Disabling mutes sounds that are already playing by setting their volume to 0 instead
			// of stopping them.
			holder.audio.volume = _audioEnabled ? _audioVolume : 0f;
		}
	}

	protected virtual void ChangeVolumeInQueue()
	{
		foreach (AudioHolder holder in audioQueue)
		{
			holder.audio.volume = _audioEnabled ? _audioVolume : 0f;
		}
	}

	private void AddAudioToQueue(object owner, string audioName, AudioSource audio, System.Action onAudioEnded = null)
	{
		AddAudioToQueue(owner, audioName, audio, audio.clip.length, onAudioEnded);
	}
	
	private void AddAudioToQueue(object owner, string audioName, AudioSource audio, float clipLenght, System.Action onAudioEnded = null)
	{
		// Queued sounds survive scene loads; only the queue releases them.
		DontDestroyOnLoad(audio.gameObject);
		audioQueue.Add(new AudioHolder(owner, audioName, audio, Time.time + clipLenght, onAudioEnded));
	}
	
	private void RemoveAudioFromQueue(AudioHolder audioHolder)
	{
		if (audioQueue.Contains(audioHolder)) audioQueue.Remove(audioHolder);
		if (usePool)
		{
			if (audioHolder.audio != null) PoolController.Release(audioHolder.audio.gameObject);
		}
		else
		{
			Destroy(audioHolder.audio.gameObject);
		}
	}
	
	protected virtual void OnAudioEnded()
	{
	}
	
	private AudioSource SetupAndGetAudioSource(GameObject go)
	{
		if (go == null)
		{
			Debug.LogError(this.GetType() + ".SetupAndGetAudioSource go == null!");
			return null;
		}

		AudioSource audioSource = go.GetComponent<AudioSource>();
		if (audioSource == null) 
		{
			Debug.LogError(this.GetType() + ".SetupAndGetAudioSource audioSource == null!");
			return null;
		}
		else if (audioSource.clip == null) 
		{
			Debug.LogError(this.GetType() + ".SetupAndGetAudioSource audioSource.clip == null!");
			return null;
		}
		else
		{
			audioSource.volume = audioVolume;
		}
		return audioSource;
	}
	
	protected void FillAudioNames()
	{
		// Copies the dictionary keys into the public audioNames array.
		audioNames = new string[audioDictionary.Keys.Count];
		List<string> names = audioDictionary.Keys.ToList();
		for (int i = 0; i < names.Count; i++) audioNames[i] = names[i];
	}
}
