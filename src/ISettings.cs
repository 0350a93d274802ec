/// <summary>
/// Settings contract: a Save call and a hook for value changes.
/// </summary>
public interface ISettings
{
    void Save();
    void OnValueChanged();
}
