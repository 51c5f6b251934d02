/// <summary>
/// Values follow declaration order: AutoPlay is 0 and Stop is 1.
/// </summary>
public enum ModulePauseState
{
    AutoPlay,
    Stop
}
