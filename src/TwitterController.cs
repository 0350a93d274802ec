/*
 * Keeps one persistent instance across scene loads and declares static success and failure
 * callbacks for tasks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public sealed class TwitterController : MonoBehaviour
{
	string delayedMessage = string.Empty;

	public static Action OnTaskSuccess = null;
	public static Action<string> OnTaskFailed = null;

	static TwitterController instance = null;
	
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad (this);
	}
}
