namespace RevitTagGenerator.Models.Classifications
{
    /// <summary>
    /// One row of an OmniClass table, read with <see cref="OmniClassItemMap"/>.
    /// </summary>
    public class OmniClassItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int Level { get; set; }

        public int Category { get; set; }

        public override string ToString()
        {
            return $"{Id} {Name}";
        }
    }
}
