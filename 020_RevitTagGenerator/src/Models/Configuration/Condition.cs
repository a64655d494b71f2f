namespace RevitTagGenerator.Models.Configuration
{
    /// <summary>
    /// One "name=value" part of a <see cref="Key"/>'s conditions attribute.
    /// </summary>
    public class Condition
    {
        public Condition()
        {
        }

        /// <summary>
        /// The first part is the name and the second the value, as split on '='.
        /// </summary>
        public Condition(string[] parts)
        {
            Name = parts[0];
            Value = parts[1];
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
