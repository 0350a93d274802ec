/*
 * Identifiers for the top-level game states and the four activation phases between them.
 */
using UnityEngine;


namespace GlobalSequence
{
	public enum GlobalStateIds
	{
		NONE,
		PRELOADER,
		MENU,
		STAGE,
		MAP,
		LOADING,
		TITERS
	}

	public enum ActiveStatus
	{
		NOT_ACTIVE,
		ACTIVATING,
		ACTIVE,
		DEACTIVATING
	}
}
