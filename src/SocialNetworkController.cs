/*
 * Keeps one persistent instance, exposed through static properties, that records whether the
 * internet was reachable and holds a list of social-network tasks. Each task pairs a target
 * network with a message. On Awake it stores itself as the static instance, survives scene loads,
 * and starts a coroutine that fetches a web page and sets the availability flag.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SocialNetworkController : MonoBehaviour
{
	// Поддерживаемые социальные сети.
	public enum ESocialNetwork
	{
		FACEBOOK,	// 0
		TWITTER		// 1
	}

	#region Fields

	static SocialNetworkController instance = null;

	static public bool IsInternetAvailable
	{
		// Reads the static instance, so an Awake must have run first. It stays false until the
		// check coroutine finishes.
		get { return instance.isInternetAvailable; }
	}

	bool isInternetAvailable = false;

	static public List<SocialNetworkTask> TaskQueue
	{
		get { return instance.taskQueue; } 
	}

	static public bool TaskQueueEnabled
	{
		get { return instance.taskQueueEnabled; }
	}

	bool taskQueueEnabled = false;

	List<SocialNetworkTask> taskQueue = new List<SocialNetworkTask>();

	#endregion

	#region Methods

	void Awake()
	{
		instance = this;

		DontDestroyOnLoad(this);

		// Проверяем интернет при запуске игры.
		StartCoroutine(
			CheckInternetConnection(
				(bool available) => {
					isInternetAvailable = available;
				}
			)
		);
	}

	public static void AddTaskToQueue(SocialNetworkTask task)
	{
	}

	public static void ProcessTasks(Action onAllTaskEnd = null)
	{
	}

	IEnumerator CheckInternetConnection(Action<bool> action)
	{
		WWW www = new WWW("http://google.com");
		yield return www;
		// Any non-null error counts as unavailable. A request that completes without one counts as
		// available.
		if (www.error != null) {
			action(false);
		} else {
			action(true);
		}     
	}

	#endregion

	public class SocialNetworkTask
	{
		public SocialNetworkTask(ESocialNetwork target, string message)
		{
			this.target = target;
			this.message = message;
		}

		public ESocialNetwork target
		{
			get; private set;
		}

		public string message
		{
			get; private set;
		}
	} // class SocialNetworkTask

	
}
