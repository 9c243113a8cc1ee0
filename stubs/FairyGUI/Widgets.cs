// Stand-in for FairyGUI's widgets: GButton, GLabel, GList, GTextField, GTextInput, GGraph/Shape, the alignment enums and FairyGUI.Utils.ByteBuffer.
using UnityEngine;

namespace FairyGUI.Utils
{
    public class ByteBuffer
    {
    }
}

namespace FairyGUI
{
    public enum AlignType
    {
        Left,
        Center,
        Right
    }

    public enum VertAlignType
    {
        Top,
        Middle,
        Bottom
    }

    public class GTextField : GObject
    {
        public AlignType align { get; set; }
        public VertAlignType verticalAlign { get; set; }
        public Color color { get; set; } = new Color(0, 0, 0, 1);
    }

    public class GTextInput : GTextField
    {
        /// <summary>Maximum number of characters; 0 = no limit.</summary>
        public int maxLength { get; set; }

        public override string text
        {
            get { return base.text; }
            set { base.text = value != null && maxLength > 0 && value.Length > maxLength ? value.Substring(0, maxLength) : value; }
        }
    }

    public class Shape
    {
        /// <summary>Nothing is drawn without a renderer.</summary>
        public void DrawRect(float lineSize, Color lineColor, Color fillColor)
        {
        }
    }

    public class GGraph : GObject
    {
        public Shape shape { get; } = new Shape();
    }

    public class GButton : GComponent
    {
        protected GObject _titleObject;
        string m_title;

        /// <summary>Called by the package builder after the children exist and before ConstructExtension.</summary>
        internal void SetTitleObject(GObject title) { _titleObject = title; }

        /// <summary>The caption: the text of the child "title".</summary>
        public string title
        {
            get { return _titleObject != null ? _titleObject.text : m_title; }
            set
            {
                m_title = value;
                if (_titleObject != null) _titleObject.text = value;
            }
        }

        public override string text { get { return title; } set { title = value; } }
    }

    public class GLabel : GComponent
    {
        string m_title;
        Color m_color = new Color(0, 0, 0, 1);

        GObject titleObject { get { return GetChild("title"); } }

        /// <summary>The caption: the text of the child "title" if there is one, else the label's own.</summary>
        public string title
        {
            get { GObject t = titleObject; return t != null ? t.text : m_title; }
            set
            {
                m_title = value;
                GObject t = titleObject;
                if (t != null) t.text = value;
            }
        }

        public override string text { get { return title; } set { title = value; } }

        /// <summary>The title's text colour.</summary>
        public Color color
        {
            get { GObject t = titleObject; return t is GTextField tf ? tf.color : t is GLabel l ? l.color : m_color; }
            set
            {
                m_color = value;
                GObject t = titleObject;
                if (t is GTextField tf) tf.color = value;
                else if (t is GLabel l) l.color = value;
            }
        }
    }

    public class GList : GComponent
    {
        /// <summary>URL ("ui://Package/Component") of the component new items are made of.</summary>
        public string defaultItem;
        public ListItemRenderer itemRenderer;

        public bool isVirtual { get; private set; }

        public void SetVirtual()
        {
            isVirtual = true;
        }

        /// <summary>The items are the list's children. Setting it adds items made from <see cref="defaultItem"/> or removes the last ones,
        /// then has <see cref="itemRenderer"/> fill every item (a virtual list re-renders all of them here, as there is no viewport).</summary>
        public int numItems
        {
            get { return numChildren; }
            set
            {
                if (value < 0) value = 0;
                while (numChildren > value) RemoveChildAt(numChildren - 1);
                while (numChildren < value)
                {
                    GObject item = UIPackage.CreateObjectFromURL(defaultItem);
                    if (item == null) throw new System.Exception("FairyGUI: list '" + name + "' has no default item (" + defaultItem + ")");
                    AddChild(item);
                }
                if (itemRenderer != null)
                    for (int i = 0; i < value; i++) itemRenderer(i, GetChildAt(i));
            }
        }

        public void ScrollToView(int index, bool ani)
        {
        }
    }
}
