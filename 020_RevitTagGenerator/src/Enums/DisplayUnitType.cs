namespace RevitTagGenerator.Enums
{
    /// <summary>
    /// The design application's display units that the unit tables in this folder map. Members
    /// have no explicit values; DUT_UNDEFINED is first, so it is the default.
    /// </summary>
    public enum DisplayUnitType
    {
        DUT_UNDEFINED,
        DUT_ACCELERATION_METERS_PER_SECOND_SQUARED,
        DUT_MILLIMETERS,
        DUT_FEET_FRACTIONAL_INCHES,
        DUT_DECIMAL_FEET,
        DUT_ANGLE
    }
}
