/// <summary>
/// Names the three Unity update loops and spaced integer priorities for update callbacks.
/// </summary>
public enum UnityEventType
{
    Update,
    FixedUpdate,
    LateUpdate
}

public enum UpdatePriority
{
    Default = 0,
    AimController = 10,
    Tower = 20,
    Barrel = 30
}
