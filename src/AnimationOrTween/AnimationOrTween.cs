namespace AnimationOrTween
{
    /// <summary>
    /// Direction that the tween will use. It can be specified if starting from the current position, going forward, or going in the reverse.
    /// Should always start from the current position!
    /// </summary>
    [System.Serializable]
    public enum Direction
    {
        Reverse = -1,
        Toggle  =  0,
        Forward =  1,
    }

    /// <summary>
    /// Determines what happens when a tween starts playing in reverse while disabled.
    /// </summary>
    [System.Serializable]
    public enum EnableCondition
    {
        DoNothing           = 0,
        EnableThenPlay      = 1,
        IgnoreDisabledState = 2,
    }

    /// <summary>
    /// Determines what happens after a tween finishes playing in reverse.
    /// </summary>
    [System.Serializable]
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable        =  0,
        DisableAfterForward =  1,
    }

    /// <summary>
    /// Trigger conditions used for the active state.
    /// </summary>
    [System.Serializable]
    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
