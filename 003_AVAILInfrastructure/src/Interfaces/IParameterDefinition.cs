namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// A tag key defined for an account; Name_Lowered is Name in invariant lower case.
    /// </summary>
    public interface IParameterDefinition : IDomainModel<Guid>
    {
        string Name { get; set; }

        string Name_Lowered { get; }

        bool IsReserved { get; set; }
    }
}
