using System;

namespace Assets.Scripts.Model.Level
{
    /// <summary>
    /// Exits of a crossroads; Always keeps a crossroads' allowed exits as they are.
    /// </summary>
    [Flags]
    public enum RoadDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Both = Left | Right,
        Always = 4
    }
}
