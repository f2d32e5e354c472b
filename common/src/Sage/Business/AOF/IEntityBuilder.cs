using System.Collections;
using System.Data;
using Sage.AOF;

namespace Sage.Business.AOF
{
    /// <summary>
    /// Builds the data set of an entity.
    /// </summary>
    public interface IEntityBuilder
    {
        DataSet BuildEntityData(IEntityService entityService, string entityName, string operationSet, Hashtable parameters, WorkingSet sessionState, bool readOnly, bool useLocks);
    }

    /// <summary>
    /// Writes an entity's data set back.
    /// </summary>
    public interface IEntityUpdater
    {
        void UpdateEntity(IEntityService entityService, DataSet entity, Hashtable parameters);
    }
}
