/*
 * Exposes a fixed statement whose Item is always empty and whose Format is always Binary.
 */
using MitaTia.Api.Data;

namespace MitaTia.Api.Communication
{
    public class TqlStatement
    {
        public string Item
        {
            get
            {
                return "";
            }
        }

        public DataFormat Format
        {
            get
            {
                return DataFormat.Binary;
            }
        }
    }
}
