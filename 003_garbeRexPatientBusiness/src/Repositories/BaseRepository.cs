/*
 * Exposes the inherited database-creation routine to repository callers through a static entry
 * point.
 */
using System.Threading.Tasks;
using garbeRex.Patient.Data;

namespace garbeRex.Patient.Business.Repositories
{
    public abstract class BaseRepository : BaseDatabase
    {
        public static Task<bool> CreateBaseDatabase()
        {
            // Hands back the base task without awaiting it, so its result and any exception reach
            // the caller.
            return CreateDatabase();
        }
    }
}
