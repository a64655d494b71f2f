using Xunit;

namespace Avail.Tests
{
    /// <summary>
    /// Tests that point an environment variable of the process at a folder of their own run in
    /// this collection, alone: the other tests read the same variables (the user's data folder).
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ProcessEnvironmentCollection
    {
        public const string Name = "Process environment";
    }
}
