// A stand-in for the AddinExpress.MSO add-in framework: only the members that 007's add-in module uses
// (the module base class, ribbon and command-bar controls with their click events, HostApplication).
// There is no Office host: the host program sets HostApplication itself, and a control's
// PerformClick raises its click event the way a click in Office would.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp
    {
        ohaExcel = 1,
    }

    [Flags]
    public enum ADXRibbons : long
    {
        msrExcelWorkbook = 524288,
    }

    public enum ADXRibbonXControlSize
    {
        Regular,
        Large,
    }

    public enum ADXMsoButtonStyle
    {
        adxMsoButtonIcon = 1,
        adxMsoButtonIconAndCaption = 3,
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXClick_EventHandler(object sender);

    /// <summary>
    /// The add-in module: Office creates it and hands it the host application.
    /// </summary>
    public class ADXAddinModule : Component
    {
        public string AddinName { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public object HostApplication { get; set; }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls() { }

        /// <summary>
        /// Registering the add-in with Office has no meaning without Office.
        /// </summary>
        public static void ADXRegister(Type t) { }
        public static void ADXUnregister(Type t) { }
    }

    /// <summary>
    /// What ribbon tabs, groups and buttons share.
    /// </summary>
    public class ADXRibbonComponent : Component, IRibbonControl
    {
        public ADXRibbonComponent(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string KeyTip { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public List<Component> Controls { get; } = new List<Component>();
    }

    public class ADXRibbonTab : ADXRibbonComponent
    {
        public ADXRibbonTab(IContainer container) : base(container) { }
    }

    public class ADXRibbonGroup : ADXRibbonComponent
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }
    }

    public class ADXRibbonButton : ADXRibbonComponent
    {
        public ADXRibbonButton(IContainer container) : base(container) { }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public void PerformClick()
        {
            if (OnClick != null)
                OnClick(this, this, false);
        }
    }

    /// <summary>
    /// What command bars, menus and their controls share.
    /// </summary>
    public class ADXCommandBarComponent : Component
    {
        public ADXCommandBarComponent(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public ADXOfficeHostApp SupportedApp { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public string DescriptionText { get; set; }
        public string TooltipText { get; set; }
        public bool BeginGroup { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public List<Component> Controls { get; } = new List<Component>();
    }

    public class ADXMainMenu : ADXCommandBarComponent
    {
        public ADXMainMenu(IContainer container) : base(container) { }
    }

    public class ADXCommandBar : ADXCommandBarComponent
    {
        public ADXCommandBar(IContainer container) : base(container) { }
    }

    public class ADXCommandBarPopup : ADXCommandBarComponent
    {
        public ADXCommandBarPopup(IContainer container) : base(container) { }
    }

    public class ADXCommandBarButton : ADXCommandBarComponent
    {
        public ADXCommandBarButton(IContainer container) : base(container) { }

        public event ADXClick_EventHandler Click;

        public void PerformClick()
        {
            if (Click != null)
                Click(this);
        }
    }
}
