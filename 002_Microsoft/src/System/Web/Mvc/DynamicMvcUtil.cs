/*
 * Builds query filters and sort orders at run time from Dynamic Data metadata, and turns key text
 * taken from URLs into the key's own type. Each Where or OrderBy method builds a lambda expression
 * tree and wraps the incoming query.Expression in a Queryable call through query.Provider. The
 * condition therefore becomes part of the provider's query, for example LINQ to SQL, instead of
 * running in memory. Generic overloads cast the non-generic result back. The class also checks
 * whether the signed-in Membership user is a given user, and joins an entity's key values into one
 * string.
 */
using System;
using System.Web;
using System.Linq;
using System.Web.Security;
using System.Web.DynamicData;

using System.Linq.Expressions;
using System.Reflection;
using System.Data.Linq;
using System.Globalization;
using System.Web.UI;

namespace System.Web.Mvc
{
    public static class DynamicMvcUtil
    {
        public const string ReturnPathQueryStringKey = "returnPath";

 
        /// <summary>
        /// Returns false when no user is signed in. Otherwise it compares names with ==, which is
        /// ordinal and case-sensitive, so "Bob" does not match "bob".
        /// </summary>
        public static bool IsLoggedOnUser(string userName)
        {
            MembershipUser user = Membership.GetUser();
            if (user == null)
                return false;

            return (userName == user.UserName);
        }

        /// <summary>
        /// The cast holds only when T is the table's entity type, because the untyped overload
        /// builds the Where over metaTable.EntityType.
        /// </summary>
        public static IQueryable<T> ApplyPrimaryKeyWhereClause<T>(DynamicMetaTable metaTable, IQueryable<T> query, string id)
        {
            return (IQueryable<T>)ApplyPrimaryKeyWhereClause(metaTable, (IQueryable)query, id);
        }

        public static IQueryable ApplyPrimaryKeyWhereClause(DynamicMetaTable metaTable, IQueryable query, string id)
        {
            // Only the first identity member is used, so on a table with several key columns only
            // the first one is matched.
            DynamicMetaMember idMember = metaTable.IdentityMetaMembers[0];
            // Turns text such as "42" into 42 for an int key. Text that cannot be parsed throws
            // here, before any query is built.
            object convertedId = DynamicMvcUtil.ChangeType(id, idMember.Type);

            // Together with the next three lines this builds the lambda e => e.Key == 42, with the
            // converted id held as a constant.
            ParameterExpression param = Expression.Parameter(metaTable.EntityType, "e");
            MemberExpression left = Expression.MakeMemberAccess(param, idMember.MemberPropertyInfo);
            BinaryExpression where = Expression.Equal(left, Expression.Constant(convertedId));
            LambdaExpression lambda = Expression.Lambda(where, param);

            // Equivalent to Queryable.Where<EntityType>(query, lambda). Wrapping the existing
            // expression keeps any earlier filters and runs this one in the provider.
            MethodCallExpression
              methodCall = Expression.Call(typeof(Queryable),
                                           "Where",
                                            new Type[] { metaTable.EntityType },
                                            query.Expression, lambda);
            query = query.Provider.CreateQuery(methodCall);

            return query;
        }

        public static IQueryable<T> ApplyForeignKeyWhereClause<T>(DynamicMetaTable metaTable, DynamicMetaForeignKeyMember fkMember, IQueryable<T> query, string id)
        {
            return (IQueryable<T>)ApplyForeignKeyWhereClause(metaTable, fkMember, (IQueryable)query, id);
        }

        public static IQueryable ApplyForeignKeyWhereClause(DynamicMetaTable metaTable, DynamicMetaForeignKeyMember fkMember, IQueryable query, string id)
        {

            // The id belongs to the parent table's key, not this table's, so it is converted to
            // the parent key's type.
            DynamicMetaMember idMember = fkMember.ParentMetaTable.IdentityMetaMembers[0];
            object convertedId = DynamicMvcUtil.ChangeType(id, idMember.Type);

            ParameterExpression param = Expression.Parameter(metaTable.EntityType, "e");

            // This line and the next chain two member accesses, e => e.Parent.Key == id, through
            // the navigation property named by fkMember. For example, id "3" keeps only the rows
            // whose parent's key is 3.
            MemberExpression left = Expression.MakeMemberAccess(param, fkMember.MemberPropertyInfo);
            left = Expression.MakeMemberAccess(left, idMember.MemberPropertyInfo);
            BinaryExpression where = Expression.Equal(left, Expression.Constant(convertedId));
            LambdaExpression lambda = Expression.Lambda(where, param);

            MethodCallExpression
              methodCall = Expression.Call(typeof(Queryable),
                                           "Where",
                                            new Type[] { metaTable.EntityType },
                                            query.Expression, lambda);
            query = query.Provider.CreateQuery(methodCall);

            return query;
        }

        public static IQueryable<T> ApplyOrderByClause<T>(IQueryable<T> query, string sortColumn)
        {
            // The lookup is case-sensitive. An unknown or differently cased name gives null, and
            // the MakeMemberAccess call below then throws.
            PropertyInfo piOrderBy = typeof(T).GetProperty(sortColumn);


            ParameterExpression param = Expression.Parameter(typeof(T), "e");

            MemberExpression left = Expression.MakeMemberAccess(param, piOrderBy);
            LambdaExpression lambda = Expression.Lambda(left, param);

            // OrderBy needs two type arguments: the element type and the key type, which is taken
            // from the property's type. The order is always ascending.
            MethodCallExpression
              methodCall = Expression.Call(typeof(Queryable),
                                           "OrderBy",
                                            new Type[] { typeof(T), piOrderBy.PropertyType },
                                            query.Expression, lambda);
            query = query.Provider.CreateQuery<T>(methodCall);

            return query;
        }

        /// <summary>
        /// Guid gets its own branch because Convert.ChangeType cannot make a Guid from a string.
        /// The invariant culture makes "1.5" parse the same way whatever the server's culture is.
        /// </summary>
        internal static object ChangeType(string value, Type conversionType)
        {
            if (conversionType == typeof(Guid))
            {
                return new Guid(value);
            }

            return Convert.ChangeType(value, conversionType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Joins the key values in IdentityMetaMembers order with commas; keys 7 and "A" give
        /// "7,A". Returns null when the runtime type has no meta table or no identity members. A
        /// null key value throws at ToString.
        /// </summary>
        public static string GetEntityKeyString(object entity)
        {
            DynamicMetaTable metaTable = DynamicDatabase.TheDatabase.GetMetaTable(entity.GetType());
            
            if (metaTable == null)
                return null;

            string colPrimaryKeyString = null;
            
            foreach (DynamicMetaMember md in metaTable.IdentityMetaMembers)
            {
                object data = DataBinder.GetPropertyValue(entity, md.Name);

                string strVal = data.ToString();
                
                if (colPrimaryKeyString  == null) 
                {
                    colPrimaryKeyString = strVal;
                } 
                else
                {
                    colPrimaryKeyString = colPrimaryKeyString + "," + strVal;
                }    
                
            }

            return colPrimaryKeyString;
        }        
        
    }
}
