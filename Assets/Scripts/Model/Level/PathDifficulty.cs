using System;

namespace Assets.Scripts.Model.Level
{
    /// <summary>
    /// Difficulties a strategy joins; the run's distance picks one.
    /// </summary>
    [Flags]
    public enum PathDifficulty
    {
        Easy = 1,
        Normal = 2,
        Hard = 4
    }
}
