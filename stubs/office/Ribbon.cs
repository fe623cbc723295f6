// Stand-in for the Office core library (office.dll, Microsoft.Office.Core): this is not the real library.
// The ribbon interfaces an add-in implements or receives, and RibbonHost, the part an Office host plays:
// it asks the add-in for its ribbon XML and calls the callbacks named there, by name, as the host does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>A control of a loaded ribbon, as handed to the add-in's callbacks.</summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context, string tag)
        {
            Id = id;
            Context = context;
            Tag = tag;
        }

        public string Id { get; private set; }
        public object Context { get; private set; }
        public string Tag { get; private set; }
    }

    /// <summary>
    /// One ribbon (e.g. "Microsoft.Outlook.Explorer") loaded from an add-in: the host side of IRibbonUI.
    /// </summary>
    public class RibbonHost : IRibbonUI
    {
        private readonly object m_AddIn;
        private readonly XDocument m_Xml;
        private readonly object m_Context;

        /// <summary>Control ids invalidated since the host last refreshed them.</summary>
        public readonly HashSet<string> Invalidated = new HashSet<string>();

        public RibbonHost(IRibbonExtensibility addIn, string ribbonId, object context)
        {
            m_AddIn = addIn;
            m_Context = context;
            string xml = addIn.GetCustomUI(ribbonId);
            m_Xml = string.IsNullOrEmpty(xml) ? null : XDocument.Parse(xml);
            if (m_Xml != null)
            {
                string onLoad = (string)m_Xml.Root.Attribute("onLoad");
                if (onLoad != null)
                    Call(onLoad, this);
            }
        }

        public XDocument Xml { get { return m_Xml; } }

        public void Invalidate()
        {
            foreach (XElement e in Controls())
                Invalidated.Add((string)e.Attribute("id"));
        }

        public void InvalidateControl(string ControlID)
        {
            Invalidated.Add(ControlID);
        }

        /// <summary>The ids of the ribbon's controls that have an id.</summary>
        public IEnumerable<XElement> Controls()
        {
            if (m_Xml == null)
                return Enumerable.Empty<XElement>();
            return m_Xml.Descendants().Where(e => e.Attribute("id") != null);
        }

        public XElement Find(string id)
        {
            XElement e = Controls().FirstOrDefault(x => (string)x.Attribute("id") == id);
            if (e == null)
                throw new ArgumentException("No ribbon control with id " + id);
            return e;
        }

        private IRibbonControl ControlOf(XElement e)
        {
            return new RibbonControl((string)e.Attribute("id"), m_Context, (string)e.Attribute("tag"));
        }

        /// <summary>Whether the control is enabled: its "enabled" attribute or its getEnabled callback.</summary>
        public bool IsEnabled(string id)
        {
            XElement e = Find(id);
            string getEnabled = (string)e.Attribute("getEnabled");
            if (getEnabled != null)
                return (bool)Call(getEnabled, ControlOf(e));
            string enabled = (string)e.Attribute("enabled");
            return enabled == null || enabled == "true";
        }

        /// <summary>The user clicks a button: its onAction callback runs; a check box's gets its new state, the opposite of getPressed.</summary>
        public void Click(string id)
        {
            XElement e = Find(id);
            string onAction = (string)e.Attribute("onAction");
            if (onAction == null)
                throw new InvalidOperationException("Control " + id + " has no onAction");
            if (e.Name.LocalName == "checkBox")
                Call(onAction, ControlOf(e), !(bool)Call((string)e.Attribute("getPressed"), ControlOf(e)));
            else
                Call(onAction, ControlOf(e));
        }

        /// <summary>The user picks an item of a drop-down: onAction(control, itemId, index).</summary>
        public void Select(string id, string itemId, int index)
        {
            XElement e = Find(id);
            Call((string)e.Attribute("onAction"), ControlOf(e), itemId, index);
        }

        /// <summary>A drop-down's selected item: its getSelectedItemID callback.</summary>
        public string GetSelectedItemID(string id)
        {
            XElement e = Find(id);
            return (string)Call((string)e.Attribute("getSelectedItemID"), ControlOf(e));
        }

        /// <summary>A control's image: its "image" through the loadImage callback, or its getImage callback.</summary>
        public object GetImage(string id)
        {
            XElement e = Find(id);
            string getImage = (string)e.Attribute("getImage");
            if (getImage != null)
                return Call(getImage, ControlOf(e));
            string image = (string)e.Attribute("image");
            string loadImage = (string)m_Xml.Root.Attribute("loadImage");
            return image != null && loadImage != null ? Call(loadImage, image) : null;
        }

        private object Call(string callback, params object[] args)
        {
            MethodInfo m = m_AddIn.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance);
            if (m == null)
                throw new MissingMethodException(m_AddIn.GetType().FullName, callback);
            try
            {
                return m.Invoke(m_AddIn, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
