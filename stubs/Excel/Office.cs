// A stand-in for the Office and VBA object models (Microsoft.Office.Core, Microsoft.Vbe.Interop): only
// the members that 004's grid builder calls, keeping what it sets. Compiled into the add-in assembly.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoAutoShapeType
    {
        msoShapeRoundedRectangle = 5,
    }

    public class FillFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }
}

namespace Microsoft.Vbe.Interop
{
    public class VBProject
    {
        public VBComponents VBComponents { get; } = new VBComponents();
    }

    /// <summary>
    /// One component (code module) per sheet code name, made on first use.
    /// </summary>
    public class VBComponents
    {
        private readonly Dictionary<string, VBComponent> _components = new Dictionary<string, VBComponent>();

        public VBComponent Item(object index)
        {
            VBComponent component;
            if (!_components.TryGetValue((string)index, out component))
            {
                component = new VBComponent();
                _components[(string)index] = component;
            }
            return component;
        }
    }

    public class VBComponent
    {
        public CodeModule CodeModule { get; } = new CodeModule();
    }

    public class CodeModule
    {
        private readonly List<string> _lines = new List<string>();

        public int CountOfLines { get { return _lines.Count; } }

        /// <summary>
        /// Inserts the code's lines before the 1-based line number.
        /// </summary>
        public void InsertLines(int Line, string Code)
        {
            _lines.InsertRange(Line - 1, Code.TrimEnd('\r', '\n').Split(new[] { "\r\n" }, StringSplitOptions.None));
        }
    }
}
