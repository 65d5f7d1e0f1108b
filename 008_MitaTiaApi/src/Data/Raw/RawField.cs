/*
 * Pairs a ushort field id with a FieldValue; both are set by the constructor and can be replaced
 * later through the properties.
 */
#pragma warning disable 1591
namespace MitaTia.Api.Data.Raw
{
    class RawField
    {
        private ushort m_fid;
        private FieldValue m_fVal;

        public ushort Fid
        {
            get { return m_fid; }
            set { m_fid = value; }
        }

        public FieldValue Value
        {
            get { return m_fVal; }
            set { m_fVal = value; }
        }

        public RawField(ushort fid, FieldValue val)
        {
            m_fid = fid;
            m_fVal = val;
        }
    }
}
#pragma warning restore 1591
