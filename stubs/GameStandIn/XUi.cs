// Stand-in of the game's XUi classes that the mods call; it is not the game. Windows are built
// from XML: the host's own layout with each mod's windows.xml appended where its xpath says.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.XPath;

public delegate void XUiEvent_OnPressEventHandler(XUiController _sender, int _mouseButton);

public class XUiView
{
    public string ID;
    public bool IsVisible { get; set; } = true;
}

public class XUiV_Label : XUiView
{
    public string Text { get; set; }
}

public class XUiController
{
    public XUiController Parent;
    public readonly List<XUiController> Children = new List<XUiController>();
    public XUiView viewComponent;
    public XUiView ViewComponent => viewComponent;
    public bool IsDirty { get; set; }

    public virtual void Init()
    {
        foreach (var child in Children) child.Init();
    }

    public virtual void OnOpen()
    {
        foreach (var child in Children) child.OnOpen();
    }

    public XUiController GetChildById(string _id)
    {
        foreach (var child in Children)
        {
            var found = child.viewComponent?.ID == _id ? child : child.GetChildById(_id);
            if (found != null) return found;
        }
        return null;
    }

    public T GetParentByType<T>() where T : XUiController
    {
        for (var parent = Parent; parent != null; parent = parent.Parent)
            if (parent is T found) return found;
        return null;
    }
}

public class XUiC_SimpleButton : XUiController
{
    public string Text { get; set; }
    public event XUiEvent_OnPressEventHandler OnPressed;
    internal void Press() => OnPressed?.Invoke(this, 0);
}

public class XUiC_InGameMenuWindow : XUiController
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnOpen()
    {
        base.OnOpen();
    }
}

internal static class XUi
{
    /// <summary>Appends the children of each &lt;append xpath="..."&gt; of a patch file under the nodes that its xpath selects.</summary>
    internal static void ApplyPatch(XDocument windows, XDocument patch)
    {
        foreach (var append in patch.Root.Elements("append"))
            foreach (var target in windows.XPathSelectElements((string)append.Attribute("xpath")).ToList())
                target.Add(append.Elements());
    }

    /// <summary>
    /// Builds a controller tree: controller="Name" creates that class, a button a
    /// XUiC_SimpleButton with its caption, a label a XUiV_Label, anything else a plain controller.
    /// </summary>
    internal static XUiController Build(XElement element, XUiController parent, IEnumerable<Type> types)
    {
        var controllerName = (string)element.Attribute("controller");
        XUiController controller = controllerName != null
            ? (XUiController)Activator.CreateInstance(types.First(t => t.Name == controllerName || t.Name == "XUiC_" + controllerName))
            : element.Name == "button" ? new XUiC_SimpleButton { Text = (string)element.Attribute("caption") }
            : new XUiController();
        controller.viewComponent = element.Name == "label" ? new XUiV_Label { Text = (string)element.Attribute("text") } : new XUiView();
        controller.viewComponent.ID = (string)element.Attribute("name");
        controller.viewComponent.IsVisible = (string)element.Attribute("visible") != "false";
        controller.Parent = parent;
        parent?.Children.Add(controller);
        foreach (var child in element.Elements()) Build(child, controller, types);
        return controller;
    }
}
