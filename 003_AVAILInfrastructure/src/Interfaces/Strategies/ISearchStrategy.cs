namespace AVAIL.Infrastructure.Interfaces.Strategies
{
    /// <summary>
    /// How a channel is searched.
    /// </summary>
    public interface ISearchStrategy
    {
    }
}
