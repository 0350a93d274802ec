/// <summary>
/// Groups for cheats; only a single GENERAL group is declared.
/// </summary>
public enum CheatGroup
{
	GENERAL
}
