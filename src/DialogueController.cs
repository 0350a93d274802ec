/*
 * Static entry point that opens the stage dialogue window and attaches the end callback to its
 * OnHide event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static GameEntities;

public class DialogueController : MonoBehaviour
{
	private static DialogueController instance = null;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);
	}
		
	public static void ShowDialogue(List<PhraseObjectEntity> dialogue, bool skipEnabled, System.Action onDialogueStart = null, System.Action onDialogueEnd = null)
	{
		StageDialogueWindow.ShowWindow(dialogue, skipEnabled, onDialogueStart);
		// Removing before adding keeps the same delegate from being subscribed twice across
		// repeated calls.
		StageDialogueWindow.OnHide -= onDialogueEnd;
		StageDialogueWindow.OnHide += onDialogueEnd;
	}
}
