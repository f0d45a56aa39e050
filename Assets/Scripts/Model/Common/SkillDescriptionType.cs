namespace Assets.Scripts.Model.Common
{
    /// <summary>
    /// How a skill's value is put into its description text.
    /// </summary>
    public enum SkillDescriptionType
    {
        SingleTime,
        SingleAmount,
        SinglePercent,
        MultipleDistance
    }
}
