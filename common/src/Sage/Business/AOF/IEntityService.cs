namespace Sage.Business.AOF
{
    /// <summary>
    /// The service that builds and updates entities; a host hands it to builders, updaters and
    /// add-ins.
    /// </summary>
    public interface IEntityService
    {
    }
}
