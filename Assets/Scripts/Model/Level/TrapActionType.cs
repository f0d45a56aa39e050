namespace Assets.Scripts.Model.Level
{
    /// <summary>
    /// The action a trap road asks of the runner.
    /// </summary>
    public enum TrapActionType
    {
        None,
        Jump,
        Slide,
        Tilt,
        Tap
    }
}
