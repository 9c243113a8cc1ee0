// Stand-in for FairyGUI's display tree: GObject, GComponent and GRoot (what is shown), kept as plain objects without a renderer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject : EventDispatcher
    {
        static uint idCounter;

        public string name;
        public string resourceName;   // the package component this object was created from (null for plain children)
        public string packageName;
        public object data;

        string m_text;
        int m_sortingOrder;
        EventListener m_onClick, m_onTouchBegin, m_onTouchEnd;

        public GObject()
        {
            id = "_n" + idCounter++;
            name = string.Empty;
        }

        public string id { get; }
        public GComponent parent { get; internal set; }
        public bool onStage { get; private set; }

        public bool visible { get; set; } = true;
        public bool touchable { get; set; } = true;
        public bool grayed { get; set; }
        public float alpha { get; set; } = 1f;

        public float x { get; set; }
        public float y { get; set; }
        public Vector2 xy { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
        public float width { get; set; }
        public float height { get; set; }
        public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
        public Vector2 scale { get; set; } = Vector2.one;

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set
            {
                if (value < 0) value = 0;
                if (m_sortingOrder == value) return;
                m_sortingOrder = value;
                parent?.ChildSortingOrderChanged(this);
            }
        }

        /// <summary>
        /// Stores the text on every object; in FairyGUI the base GObject.text getter gives null and
        /// its setter does nothing, so only text-bearing subclasses keep a value there.
        /// </summary>
        public virtual string text { get { return m_text; } set { m_text = value; } }

        public EventListener onClick { get { return m_onClick ??= new EventListener(this, "onClick"); } }
        public EventListener onTouchBegin { get { return m_onTouchBegin ??= new EventListener(this, "onTouchBegin"); } }
        public EventListener onTouchEnd { get { return m_onTouchEnd ??= new EventListener(this, "onTouchEnd"); } }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GLabel asLabel { get { return this as GLabel; } }
        public GTextField asTextField { get { return this as GTextField; } }

        /// <summary>Centres this object in its parent (GRoot when it has none).</summary>
        public void Center()
        {
            GComponent r = parent ?? GRoot.inst;
            x = (int)((r.width - width) / 2);
            y = (int)((r.height - height) / 2);
        }

        public void MakeFullScreen()
        {
            size = GRoot.inst.size;
        }

        public void RemoveFromParent()
        {
            parent?.RemoveChild(this);
        }

        /// <summary>Takes the object off its parent; there is no display object to free here.</summary>
        public void Dispose()
        {
            RemoveFromParent();
        }

        /// <summary>A point in this object's space, in the space of <paramref name="r"/> (GRoot when null): offset by this object's and its ancestors' positions.</summary>
        public Vector2 LocalToRoot(Vector2 pt, GRoot r)
        {
            // Only x and y are summed up the parent chain, ignoring scale, pivot and rotation,
            // unlike FairyGUI, which converts through display transforms; an object at (10,20)
            // inside a component at (100,50) gives (110,70).
            for (GObject o = this; o != null && o != r && !(o is GRoot); o = o.parent)
            {
                pt.x += o.x;
                pt.y += o.y;
            }
            return pt;
        }

        internal virtual void SetOnStage(bool value)
        {
            onStage = value;
        }

        public override string ToString() { return GetType().Name + " " + name; }
    }

    public class GComponent : GObject
    {
        readonly List<GObject> children = new List<GObject>();

        public List<Transition> Transitions { get; } = new List<Transition>();
        public int numChildren { get { return children.Count; } }

        protected virtual void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
        {
        }

        internal void Construct() { ConstructExtension(null); }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, children.Count);
        }

        public GObject AddChildAt(GObject child, int index)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (index < 0 || index > children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index");
            if (child == this) throw new ArgumentException("Cannot add a component to itself");
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.RemoveFromParent();
            children.Insert(InsertPos(child, index), child);
            child.parent = this;
            if (onStage) child.SetOnStage(true);
            return child;
        }

        // FairyGUI's rule: children with a sortingOrder stay above the others, in ascending order
        int InsertPos(GObject child, int index)
        {
            int sorting = 0;
            foreach (var c in children) if (c.sortingOrder != 0) sorting++;
            if (child.sortingOrder == 0) return Math.Min(index, children.Count - sorting);
            int i = children.Count - sorting;
            while (i < children.Count && children[i].sortingOrder <= child.sortingOrder) i++;
            return i;
        }

        internal void ChildSortingOrderChanged(GObject child)
        {
            children.Remove(child);
            children.Insert(InsertPos(child, children.Count), child);
        }

        public void SetChildIndex(GObject child, int index)
        {
            if (!children.Remove(child)) throw new ArgumentException("Not a child of this container");
            children.Insert(InsertPos(child, Math.Clamp(index, 0, children.Count)), child);
        }

        public GObject RemoveChild(GObject child)
        {
            int index = children.IndexOf(child);
            return index < 0 ? child : RemoveChildAt(index);
        }

        public GObject RemoveChildAt(int index)
        {
            GObject child = children[index];
            children.RemoveAt(index);
            child.parent = null;
            if (child.onStage) child.SetOnStage(false);
            return child;
        }

        public void RemoveChildren()
        {
            for (int i = children.Count - 1; i >= 0; i--) RemoveChildAt(i);
        }

        public GObject GetChild(string name)
        {
            foreach (var c in children)
                if (c.name == name) return c;
            return null;
        }

        public GObject GetChildAt(int index)
        {
            return children[index];
        }

        public GObject[] GetChildren()
        {
            return children.ToArray();
        }

        public Transition GetTransition(string name)
        {
            foreach (var t in Transitions)
                if (t.name == name) return t;
            return null;
        }

        // FairyGUI plays autoPlay transitions when the component is added to the stage and stops its transitions when removed
        internal override void SetOnStage(bool value)
        {
            if (onStage == value) return;
            base.SetOnStage(value);
            foreach (var t in Transitions.ToArray())
            {
                if (value) t.OnOwnerAddedToStage();
                else t.OnOwnerRemovedFromStage();
            }
            foreach (var c in children.ToArray())
                if (c.parent == this) c.SetOnStage(value);
        }
    }

    public class GRoot : GComponent
    {
        static GRoot instance;

        public static GRoot inst
        {
            get
            {
                if (instance == null)
                {
                    // This root starts with width and height 0, unlike FairyGUI's GRoot, which
                    // takes the screen size, so Center here puts a 200×100 object at (-100,-50).
                    instance = new GRoot { name = "GRoot" };
                    instance.SetOnStage(true);
                }
                return instance;
            }
        }

        readonly List<GObject> popups = new List<GObject>();

        /// <summary>Shows a popup on top; it closes when a touch lands outside it.</summary>
        public void ShowPopup(GObject popup)
        {
            // No placement and no automatic closing happen here: FairyGUI places a popup shown
            // without a target at the touch position and closes it on an outside touch, while this
            // stub closes popups only when CheckPopups is called.
            popups.Add(popup);
            AddChild(popup);
        }

        /// <summary>A touch on target: closes the popups that do not contain it.</summary>
        public void CheckPopups(GObject target)
        {
            foreach (var p in popups.ToArray())
            {
                bool inside = false;
                for (var o = target; o != null && !inside; o = o.parent) inside = o == p;
                if (!inside)
                {
                    p.RemoveFromParent();
                    popups.Remove(p);
                }
            }
        }

        /// <summary>Empties the root and stops every transition, for a fresh boot (tests); the next <see cref="inst"/> is a new root.</summary>
        public static void Reset()
        {
            instance?.RemoveChildren();
            instance = null;
            Transition.StopAll();
        }
    }
}
