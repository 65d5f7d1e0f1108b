/*
 * Holds one UCS row: operation and target, algorithm and group, created and updated stamps, error
 * details, firm and client identifiers, version and the parameter payload. UserStrategyTable
 * raises OnUserStrategy with this type. The copy constructor rebuilds a record from another one's
 * row form.
 */
namespace MitaTia.Api.Domain.UserStrategy
{
    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class StrategyRecord : ExtensibleRecord
    {
        public StrategyRecord(IRow row) : base(row)
        {
        }        

        public StrategyRecord() : base()
        {
        }
        /// <summary>
        /// copy construct
        /// </summary>
        /// <param name="x">source object</param>
        public StrategyRecord(StrategyRecord x) : base()
        {            
            // Copies by turning the source into a row with ToRow and reading it back through
            // InitFrom, so only what ToRow emits carries over. A null source throws
            // NullReferenceException.
            InitFrom(x.ToRow());
        }

        [MapField("UCS_OPERATION")]
        public string MsgType { get; set; }
        [MapField("UCS_TARGET")]
        public string MsgTarget { get; set; }
        [MapField("UCS_ALGO")]
        public string AlgoName { get; set; }
        [MapField("UCS_GROUP")]
        public string GroupName { get; set; }
        /// <summary>
        /// The created and updated stamps stay raw strings, so no date parsing or checking happens
        /// here.
        /// </summary>
        [MapField("UCS_STRAT_CREATED")]
        public string StratCreateDate { get; set; }
        [MapField("UCS_STRAT_UPDATED")]
        public string StratUpdateDate { get; set; }
        [MapField("UCS_ERROR_MESSAGE")]
        public string ErrMsg { get; set; }
        [MapField("BROKER_CLIENT_NAME")]
        public string BrokerClientName { get; set; }
        [MapField("UCS_FIRM_NAME")]
        public string FirmName { get; set; }
        [MapField("FIRM_DESIGNATED_ID")]
        public string FirmDesignatedId { get; set; }
        [MapField("SAVED_STRATEGY_STRING_ID")]
        public string SavedStrategyId { get; set; }
        /// <summary>
        /// ErrCode and Version are the only numeric properties, both nullable int.
        /// </summary>
        [MapField("UCS_ERROR_CODE")]
        public int? ErrCode { get; set; }
        [MapField("UCS_STRAT_VERSION")]
        public int? Version { get; set; }
        /// <summary>
        /// BinaryData holds the UCS_STRAT_PARAMS column as a string, not a byte array.
        /// </summary>
        [MapField("UCS_STRAT_PARAMS")]
        public string BinaryData { get; set; }
        [MapField("P_USERNAME")]
        public string UserName { get; set; }
        [MapField("STRAT_NAME")]
        public string StrategyName { get; set; }

    }
}
