namespace MitaTia.Api.Domain
{
    /// <summary>
    /// A DataItem is a TQL identifier along with flags and values to tell us what
    /// kind of data a user requested for a particular item in a <see cref="MimedorTable"/>.
    /// </summary>
    public class DataItem
    {
        private string _item;
        private bool _request, _advise;

        public DataItem(string item, bool request, bool advise)
        {
            _item = item;
            _request = request;
            _advise = advise;
        }

        public string Item { get { return _item; } }
        public bool Request { get { return _request; } }
        public bool Advise { get { return _advise; } }
    }
}
