/*
 * Local COM interface and enum definitions for Excel. TypeIdentifier with ComImport and Guid lets
 * the runtime treat them as equivalent to Excel's own types. Only the members declared here are
 * callable. Each DispId binds a member to Excel's dispatch id, so these numbers and the enum
 * values must stay exactly as written.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Collections;

    /// <summary>
    /// DefaultMember makes _Default the member that COM default-member access resolves to, and
    /// IEnumerable lets callers walk the shapes with foreach.
    /// </summary>
    [ComImport]
    [Guid("0002443A-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [DefaultMember("_Default")]
    [TypeIdentifier()]
    public interface Shapes : IEnumerable
    {
        /// <summary>
        /// Index is marshalled as a VARIANT, so the caller chooses what type of value to pass.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Shape _Default([In, MarshalAs(UnmanagedType.Struct)] object Index);
        /// <summary>
        /// Type comes from the Office core enum. Position and size are passed as floats.
        /// </summary>
        [DispId(1727)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Shape AddShape([In] Microsoft.Office.Core.MsoAutoShapeType Type, [In] float Left, [In] float Top, [In] float Width, [In] float Height);
    }

    [ComImport]
    [Guid("0002443D-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface TextFrame
    {
        /// <summary>
        /// Both arguments are optional VARIANTs. C# callers may omit them, and the runtime then
        /// passes a missing-parameter value instead of a number.
        /// </summary>
        [DispId(603)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Characters Characters([In, Optional, MarshalAs(UnmanagedType.Struct)] object Start, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Length);
        /// <summary>
        /// Takes and returns XlHAlign values, which Excel receives unchanged.
        /// </summary>
        [DispId(136)]
        XlHAlign HorizontalAlignment { [DispId(136)] get; [DispId(136)] set; }
        [DispId(137)]
        XlVAlign VerticalAlignment { [DispId(137)] get; [DispId(137)] set; }

    }

    [ComImport]
    [Guid("0002442F-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier()]
    public interface Validation
    {
        /// <summary>
        /// Only Type is required. AlertStyle, Operator, Formula1 and Formula2 are optional VARIANTs
        /// that callers may omit. XlDVAlertStyle and XlFormatConditionOperator values fit
        /// AlertStyle and Operator.
        /// </summary>
        [DispId(181)]
        void Add([In] XlDVType Type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AlertStyle, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Operator, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Formula1, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Formula2);
        [DispId(1606)]
        bool IgnoreBlank { [DispId(1606)] get; [DispId(1606)] set; }
        [DispId(1608)]
        bool InCellDropdown { [DispId(1608)] get; [DispId(1608)] set; }
        /// <summary>
        /// Removes the validation so that Add can be called again on the same object.
        /// </summary>
        [DispId(117)]
        void Delete();
        /// <summary>
        /// The four message and title strings cross to Excel as BSTRs, in both directions.
        /// </summary>
        [DispId(1609)]
        string ErrorMessage { [DispId(1609)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1609)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(1610)]
        string ErrorTitle { [DispId(1610)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(1611)]
        string InputMessage { [DispId(1611)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1611)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(1612)]
        string InputTitle { [DispId(1612)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1612)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(1613)]
        bool ShowError { [DispId(1613)] get; [DispId(1613)] set; }
        [DispId(1614)]
        bool ShowInput { [DispId(1614)] get; [DispId(1614)] set; }

    }

    /// <summary>
    /// Each enum's TypeIdentifier carries a type library GUID and a full type name, so the runtime
    /// matches it to Excel's enum of that name.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlCalculation")]
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlDVAlertStyle")]
    public enum XlDVAlertStyle
    {
        xlValidAlertStop = 1,
        xlValidAlertWarning = 2,
        xlValidAlertInformation = 3,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlDVType")]
    public enum XlDVType
    {
        xlValidateInputOnly = 0,
        xlValidateWholeNumber = 1,
        xlValidateDecimal = 2,
        xlValidateList = 3,
        xlValidateDate = 4,
        xlValidateTime = 5,
        xlValidateTextLength = 6,
        xlValidateCustom = 7,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFormatConditionOperator")]
    public enum XlFormatConditionOperator
    {
        xlBetween = 1,
        xlNotBetween = 2,
        xlEqual = 3,
        xlNotEqual = 4,
        xlGreater = 5,
        xlLess = 6,
        xlGreaterEqual = 7,
        xlLessEqual = 8,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlHAlign")]
    public enum XlHAlign
    {
        /// <summary>
        /// Center, Distributed and Justify share their numbers with the same names in XlVAlign (for
        /// example -4108 for center), so a value cast between the two enums keeps its meaning for
        /// those three.
        /// </summary>
        xlHAlignCenter = -4108,
        xlHAlignCenterAcrossSelection = 7,
        xlHAlignDistributed = -4117,
        xlHAlignFill = 5,
        xlHAlignGeneral = 1,
        xlHAlignJustify = -4130,
        xlHAlignLeft = -4131,
        xlHAlignRight = -4152,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlPlacement")]
    public enum XlPlacement
    {
        xlFreeFloating = 3,
        xlMove = 2,
        xlMoveAndSize = 1,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlReferenceStyle")]
    public enum XlReferenceStyle
    {
        /// <summary>
        /// xlA1 and xlR1C1 are the only two reference styles declared.
        /// </summary>
        xlA1 = 1,
        xlR1C1 = -4150,
    }

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlVAlign")]
    public enum XlVAlign
    {
        xlVAlignBottom = -4107,
        xlVAlignCenter = -4108,
        xlVAlignDistributed = -4117,
        xlVAlignJustify = -4130,
        xlVAlignTop = -4160,
    }
}
