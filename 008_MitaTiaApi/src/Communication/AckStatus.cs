namespace MitaTia.Api.Communication
{
    public enum AckStatus
    {
        // These must match AckStatus in ProtocolMessages.h exactly

        FLAG_ACK = (0x01<<15),
        /// <summary>
        /// NAK is the absence of the ACK bit, bit 15; the low 15 bits hold the TYPE_ value.
        /// </summary>
        FLAG_NAK = 0,

        TYPE_REQ = 1,
        TYPE_ADV = 2,
        TYPE_ADVREQ = 3,
        TYPE_UNADV = 4,
        TYPE_POKE = 5,
        TYPE_EXEC = 6,
        /// <summary>
        /// All 15 low bits set.
        /// </summary>
        TYPE_GROUP = (0x7fff)
    }
}
