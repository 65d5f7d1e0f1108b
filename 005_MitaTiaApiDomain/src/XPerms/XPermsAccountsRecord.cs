/*
 * Holds one account row from XPermsAccountsTable. Bank, branch, customer and deposit codes are
 * strings; account type, margin source and ruleset id are nullable ints; the ruleset name and
 * account description are strings.
 */
namespace MitaTia.Api.Domain.XPerms
{
    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class XPermsAccountsRecord : ExtensibleRecord
    {
        public XPermsAccountsRecord(IRow row) : base(row)
        {
        }
        public XPermsAccountsRecord()
        {
        }
        [MapField("BANK")]
        public string Bank { get; set; }
        [MapField("BRANCH")]
        public string Branch { get; set; }
        [MapField("CUSTOMER")]
        public string Customer { get; set; }
        [MapField("DEPOSIT")]
        public string Deposit { get; set; }
        /// <summary>
        /// AcctType, MarginSource and MarginRulesetId stay raw numbers, with no mapping to named
        /// values in this class.
        /// </summary>
        [MapField("ACCT_TYPE")]
        public int? AcctType { get; set; }
        [MapField("MARGIN_SOURCE")]
        public int? MarginSource { get; set; }
        [MapField("MARGIN_RULESET_ID")]
        public int? MarginRulesetId { get; set; }
        [MapField("MARGIN_RULESET_NAME")]
        public string MarginRulesetName { get; set; }
        [MapField("ACCT_DESC")]
        public string AcctDesc { get; set; }
    }
}
