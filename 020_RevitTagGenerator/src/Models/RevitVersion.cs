namespace RevitTagGenerator.Models
{
    /// <summary>
    /// The release a host file was saved in. The value is the release year, so a year read from a
    /// file can be cast to this type; Revit2009 also stands for older files.
    /// </summary>
    public enum RevitVersion
    {
        Revit2009 = 2009
    }
}
