/*
 * Read and write checks for entities: an entity that implements IDynamicEntitySecurity decides for
 * itself, and every other object is allowed. The Ensure methods turn a refusal into an exception,
 * so a caller can guard an operation with a single call.
 */
using System;
using System.Data.Linq;
using System.Web;
using System.Linq.Expressions;
using System.Web.DynamicData;
using Microsoft.Web.DynamicData.Metadata;

namespace System.Web.DynamicData
{
    public static class DynamicSecurityUtility
    {
        /// <summary>
        /// Determines if read accees is granted
        /// </summary>
        /// <param name="entity">The entity to access</param>
        /// <returns>Boolean value indicating if access is allowed. if the entity implements the IDynamicEntitySecurity, its settings are returned. otherwise access is allowed.</returns>
        public static bool AllowRead(Object entity)
        {
            IDynamicEntitySecurity entitySecurity = entity as IDynamicEntitySecurity;

            // The as cast gives null both for an entity that does not implement the interface and
            // for a null entity, so both are allowed.
            if (entitySecurity == null)
                return true;

            return entitySecurity.AllowRead;
        }
        /// <summary>
        /// Determines if write accees is granted
        /// </summary>
        /// <param name="entity">The entity to access</param>
        /// <returns>Boolean value indicating if access is allowed. if the entity implements the IDynamicEntitySecurity, its settings are returned. otherwise access is allowed.</returns>
        public static bool AllowWrite(Object entity)
        {
            IDynamicEntitySecurity entitySecurity = entity as IDynamicEntitySecurity;

            // As with reads, a null or non-implementing entity is always granted write access.
            if (entitySecurity == null)
                return true;

            return entitySecurity.AllowWrite;
        }

        /// <summary>
        /// Throws an exception unless the entity grants read access to the caller.
        /// </summary>
        /// <param name="entity">The entity to access</param>
        public static void EnsureReadAccess(Object entity)
        {
            if (!AllowRead(entity))
            {
                // Throws a plain Exception naming the runtime type, so callers cannot catch it by
                // a specific type; entity is not null here, because a null entity always passes
                // AllowRead.
                throw new Exception(string.Format("Read access to this object of type {0} is not allowed", entity.GetType()));

            }
        }

        /// <summary>
        /// Throws an exception unless the entity grants write access to the caller.
        /// </summary>
        /// <param name="entity">The entity to access</param>
        public static void EnsureWriteAccess(Object entity)
        {
            if (!AllowWrite(entity))
            {
                // Same rule as for reads: a refusal throws a plain Exception naming the type, and
                // a null entity never reaches this line.
                throw new Exception(string.Format("Write access to this object of type {0} is not allowed", entity.GetType()));
            }
        }
    }
}
