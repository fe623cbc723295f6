// Stand-in for the Office core library (office.dll, Microsoft.Office.Core): this is not the real library.
// The classic toolbars (command bars) of an Office host: the interfaces the add-ins call, and the plain
// in-memory implementations (the *Class types) that a stand-in host hands out.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// A bar name that no bar has gives null in this stub, while Office raises an error.
    /// </summary>
    public enum MsoBarPosition
    {
        msoBarLeft = 0,
        msoBarTop = 1,
        msoBarRight = 2,
        msoBarBottom = 3,
        msoBarFloating = 4,
        msoBarPopup = 5,
        msoBarMenuBar = 6
    }

    public enum MsoButtonStyle
    {
        msoButtonAutomatic = 0,
        msoButtonIcon = 1,
        msoButtonCaption = 2,
        msoButtonIconAndCaption = 3
    }

    public enum MsoControlType
    {
        msoControlCustom = 0,
        msoControlButton = 1,
        msoControlPopup = 10
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface CommandBarControl
    {
        string Caption { get; set; }
        bool Enabled { get; set; }
        string Tag { get; set; }
        string TooltipText { get; set; }
        bool Visible { get; set; }
        void Delete(object Temporary = null);
    }

    public interface _CommandBarButton : CommandBarControl
    {
        MsoButtonStyle Style { get; set; }
        stdole.IPictureDisp Picture { get; set; }
        stdole.IPictureDisp Mask { get; set; }
    }

    public interface _CommandBarButtonEvents_Event
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarButton : _CommandBarButton, _CommandBarButtonEvents_Event
    {
    }

    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }

    public interface CommandBarControls : IEnumerable
    {
        int Count { get; }
        /// <summary>1-based, like the host's collections.</summary>
        CommandBarControl this[object Index] { get; }
        CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null);
    }

    public interface CommandBar
    {
        string Name { get; set; }
        CommandBarControls Controls { get; }
        MsoBarPosition Position { get; set; }
        int RowIndex { get; set; }
        int Top { get; set; }
        int Left { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        void Delete();
    }

    public interface _CommandBars : IEnumerable
    {
        CommandBar this[object Index] { get; }
        CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null);
    }

    public interface CommandBars : _CommandBars
    {
    }

    /// <summary>A host's set of command bars.</summary>
    public class CommandBarsClass : CommandBars
    {
        internal readonly List<CommandBarClass> Bars = new List<CommandBarClass>();

        public CommandBar this[object Index]
        {
            get
            {
                if (Index is string)
                    return Bars.Find(b => b.Name == (string)Index);
                return Bars[Convert.ToInt32(Index) - 1];
            }
        }

        /// <summary>
        /// Any name is accepted here, even one that another bar already has, where Office raises an
        /// error for a duplicate name. MenuBar and Temporary are ignored.
        /// </summary>
        public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null)
        {
            CommandBarClass bar = new CommandBarClass(this);
            bar.Name = Name as string ?? "Custom " + (Bars.Count + 1);
            if (Position is MsoBarPosition)
                bar.Position = (MsoBarPosition)Position;
            Bars.Add(bar);
            return bar;
        }

        public IEnumerator GetEnumerator()
        {
            return Bars.ToArray().GetEnumerator();
        }
    }

    public class CommandBarClass : CommandBar
    {
        private readonly CommandBarsClass m_Owner;
        private readonly CommandBarControlsClass m_Controls = new CommandBarControlsClass();

        public CommandBarClass(CommandBarsClass owner)
        {
            m_Owner = owner;
        }

        public string Name { get; set; }
        public CommandBarControls Controls { get { return m_Controls; } }
        public MsoBarPosition Position { get; set; }
        public int RowIndex { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }

        public void Delete()
        {
            if (m_Owner != null)
                m_Owner.Bars.Remove(this);
        }
    }

    public class CommandBarControlsClass : CommandBarControls
    {
        internal readonly List<CommandBarControl> Items = new List<CommandBarControl>();

        public int Count { get { return Items.Count; } }

        public CommandBarControl this[object Index]
        {
            get
            {
                // A caption that no control has gives null in this stub, where Office raises an
                // error.
                if (Index is string)
                    return Items.Find(c => c.Caption == (string)Index);
                return Items[Convert.ToInt32(Index) - 1];
            }
        }

        /// <summary>
        /// Only msoControlPopup makes a popup; every other Type makes a button. Id, Parameter and
        /// Temporary are ignored, so no built-in control is copied in for an Id as Office does.
        /// </summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            CommandBarControl control;
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
                control = new CommandBarPopupClass(this);
            else
                control = new CommandBarButtonClass(this);
            control.Visible = true;
            control.Enabled = true;
            int before = (Before is int) ? (int)Before : 0;
            if (before >= 1 && before <= Items.Count)
                Items.Insert(before - 1, control);
            else
                Items.Add(control);
            return control;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToArray().GetEnumerator();
        }
    }

    public abstract class CommandBarControlClass : CommandBarControl
    {
        private readonly CommandBarControlsClass m_Owner;

        protected CommandBarControlClass(CommandBarControlsClass owner)
        {
            m_Owner = owner;
        }

        public string Caption { get; set; }
        public bool Enabled { get; set; }
        public string Tag { get; set; }
        public string TooltipText { get; set; }
        public bool Visible { get; set; }

        public void Delete(object Temporary = null)
        {
            m_Owner.Items.Remove(this);
        }
    }

    public class CommandBarButtonClass : CommandBarControlClass, CommandBarButton
    {
        public CommandBarButtonClass(CommandBarControlsClass owner) : base(owner)
        {
        }

        public MsoButtonStyle Style { get; set; }
        public stdole.IPictureDisp Picture { get; set; }
        public stdole.IPictureDisp Mask { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>What the host does when the user clicks the button.</summary>
        public bool Execute()
        {
            bool cancel = false;
            if (Click != null && Enabled)
                Click(this, ref cancel);
            return cancel;
        }
    }

    public class CommandBarPopupClass : CommandBarControlClass, CommandBarPopup
    {
        private readonly CommandBarControlsClass m_Controls = new CommandBarControlsClass();

        public CommandBarPopupClass(CommandBarControlsClass owner) : base(owner)
        {
        }

        public CommandBarControls Controls { get { return m_Controls; } }
    }
}
