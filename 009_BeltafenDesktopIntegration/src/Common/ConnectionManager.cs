/*
 * Declares a class with no fields and a constructor that does nothing.
 */
namespace Beltafen.Desktop.Integration.Common
{
    class ConnectionManager
    {
        #region Constructors
        public ConnectionManager()
        {
        }
        #endregion
    }
}
