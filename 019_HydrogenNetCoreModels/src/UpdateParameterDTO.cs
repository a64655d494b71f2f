using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Data transfer object holding a <see cref="Parameter"/> to be replaced and its replacement.
    /// </summary>
    public class UpdateParameterDTO
    {
        /// <summary>
        /// Gets or sets the <see cref="Parameter"/> to be removed.
        /// </summary>
        public Parameter OldParameter { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Parameter"/> to be added in place of the old parameter.
        /// </summary>
        public Parameter NewParameter { get; set; }

        /// <summary>
        /// Instantiates a reference of the <see cref="UpdateParameterDTO"/> class.
        /// </summary>
        public UpdateParameterDTO()
        {

        }

        /// <summary>
        /// Instantiates a reference of the <see cref="UpdateParameterDTO"/> class.
        /// </summary>
        /// <param name="oldParameter">The old <see cref="Parameter"/> to be removed.</param>
        /// <param name="newParameter">The new <see cref="Parameter"/> to be added in place of the old parameter.</param>
        public UpdateParameterDTO(IParameter oldParameter, IParameter newParameter)
        {
            // Both sides are converted to concrete Parameter copies, and the copies drop Content
            // and Namespace.
            OldParameter = new Parameter(oldParameter);
            NewParameter = new Parameter(newParameter);
        }
    }
}
