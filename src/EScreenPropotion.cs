/// <summary>
/// Screen aspect ratios numbered from zero in order: 16:10, 16:9, 4:3, 3:2.
/// </summary>
public enum EScreenPropotion
{
	_16x10 = 0,
	_16x9,
	_4x3,
	_3x2
}
