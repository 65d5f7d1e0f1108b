namespace MitaTia.Api.Data.Raw
{
    /// <summary>
    /// Base class for rows of MIMEDOR data.  Don't use this class directly.  It's a polymorphic base, so
    /// you don't need to worry about constructor arguments.  Create subclasses of this class that 
    /// have meaningful properties based on fields in their return type.  Then create getters and
    /// setters on the class that reference the GetValue and SetValue functions.
    /// </summary>
    internal abstract class RowBase
    {
        /// <summary>
        /// Subclass properties route through these; the stored type code decides which FieldValue
        /// conversion a getter can use.
        /// </summary>
        protected abstract FieldValue GetValue(ushort fid);

        protected abstract void SetValue(FieldValue fv, ushort fid);
    }
}
