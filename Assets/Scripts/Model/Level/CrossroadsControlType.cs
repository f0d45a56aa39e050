namespace Assets.Scripts.Model.Level
{
    /// <summary>
    /// How the runner chooses an exit of a crossroads.
    /// </summary>
    public enum CrossroadsControlType
    {
        Swipe
    }
}
