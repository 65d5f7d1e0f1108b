/*
 * Builds a SeedSecuritiesCache request. The PrepareRow override sets TYPE and LOOKUP_SECDB_FIELDS
 * to fixed values, replacing any earlier values for those two fields, while the cache goes to
 * OrderBuilder.
 */
using System;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// Sets the fields needed to seed the security cache.
    /// </summary>
    public class SeedSecurityCacheBuilder : OrderBuilder
    {
        /// <summary>
        /// Sent as one comma-separated string scalar in LOOKUP_SECDB_FIELDS.
        /// </summary>
        private static readonly string lookupFields = "1299,1300,6360,7012,6335,1301,6050,6000,6282";

        public SeedSecurityCacheBuilder(OrderCache cache)
            : base(cache)
        {
            // nop
        }

        protected override void PrepareRow()
        {
            Set("TYPE", MitaTia.Api.Data.FieldType.StringScalar, "SeedSecuritiesCache");
            Set("LOOKUP_SECDB_FIELDS", MitaTia.Api.Data.FieldType.StringScalar, lookupFields);
        }
    }
}
