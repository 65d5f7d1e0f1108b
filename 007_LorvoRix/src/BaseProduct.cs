namespace LorvoRix
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Excel = Microsoft.Office.Interop.Excel;

    #region Class BaseProduct
    //*========================================================================
    //--  ABSTRACT BASE PRODUCT CLASS  -- Used as type/returned from ProductFactory
    //*========================================================================
    public abstract class BaseProduct
    {
        /// <summary>
        /// Contain list of instrument/symbol currently been processed.
        /// </summary>
        public List<string> InstrArray;

        /// <summary>
        /// Derieved class to implement
        /// </summary>
        /// <param name="theExcelApp"></param>
        /// <returns></returns>
        public abstract bool CreateWizard(ref Excel._Application theExcelApp);

        /// <summary>
        /// Derived Class must implemet. Function to create Excel Sheet based on User Selection.
        /// </summary>
        /// <param name="theExcelApp"></param>
        /// <returns></returns>
        public abstract bool CreateExcelSheet(ref Excel._Application theExcelApp);

        /// <summary>
        /// Base class Constructor
        /// </summary>
        protected BaseProduct() { }
    }

    #endregion
}
