namespace RevitTagGenerator.Enums
{
    /// <summary>
    /// The discipline groups the unit types are sorted into.
    /// </summary>
    public enum UnitGroup
    {
        Common,
        HVAC,
        Energy,
        Electrical,
        Structural,
        Piping
    }
}
