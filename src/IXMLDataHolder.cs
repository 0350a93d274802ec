/// <summary>
/// Converts between the holder and an untyped game data object, both ways.
/// </summary>
public interface IXMLDataHolder
{
    void FromGameData( object gameData );
    object ToGameData();
}
