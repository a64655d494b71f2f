// Plain stand-in for the update-check service: one question, "is there something newer than this?".
namespace ArchVision.Beacon
{
    public class UpdateQuery
    {
        /// <summary>
        /// Id of the product asked about.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Version the product runs, e.g. 2.1.0.4.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 64 or 32.
        /// </summary>
        public string Architecture { get; set; }
    }
}
