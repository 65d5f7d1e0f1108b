namespace MitaTia.Api.Application
{
    /// <summary>
    /// Lower value means higher severity, so Critical is 0 and Trace is 3.
    /// </summary>
    public enum Severity : ushort
    {
        Trace = 0x03,    // Indicates an event for tracing
        Info = 0x02,    // Information -- typically the default level
        Warning = 0x01,    // A warning -- something unexpected, but not fatal
        Critical = 0x00,    // An error -- some serious problem that nearly must be fixed
    };
}
