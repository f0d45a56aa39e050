namespace Assets.Scripts.Model.Common
{
    /// <summary>
    /// The gesture the touch input recognised for the runner.
    /// </summary>
    public enum UserMotionType
    {
        None,
        SwipeLeft,
        SwipeRight,
        SwipeUp,
        SwipeDown,
        Tap
    }
}
