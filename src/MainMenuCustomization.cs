/*
 * Collects the non-null textures from array; RollingCustomize hides them all, then shows one at
 * random.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuCustomization : MonoBehaviour
{
	private const int NONE_INDEX = -1;
	#region INSPECTOR
	[SerializeField]
	private UITexture[] array;
	#endregion
	private List<UITexture> customizes = new List<UITexture>();
	private int prevIdx = NONE_INDEX;

	void Awake()
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] != null)
			{
				customizes.Add(array[i]);
			}
		}
	}

	public void RollingCustomize()
	{
		customizes.ForEach(x =>
		{
			x.enabled = false;
		});

		// Repeating the previous index leaves all hidden and clears prevIdx, so any index may show
		// next time.
		int randomValue = Random.Range(0, customizes.Count);
		if (randomValue == prevIdx)
		{
			prevIdx = NONE_INDEX;
			return;
		}

		customizes[randomValue].enabled = true;
		prevIdx = randomValue;
	}
}
