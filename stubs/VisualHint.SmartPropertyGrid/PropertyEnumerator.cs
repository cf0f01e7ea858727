// Stand-in for VisualHint Smart PropertyGrid: cursors over the rows of the grid.
using System.Collections.Generic;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// A mutable cursor over the rows that share a parent. Past either end its Property is null;
    /// two cursors are equal when they stand on the same row, or past the same end.
    /// </summary>
    public class PropertyEnumerator
    {
        internal readonly PropertyGrid Grid;
        internal Property Current;
        internal int Side; // -1 before the first row, 1 after the last, 0 on a row

        internal PropertyEnumerator(PropertyGrid grid, Property current)
        {
            Grid = grid;
            Current = current;
            Side = current == null ? 1 : 0;
        }

        public Property Property
        {
            get { return Current; }
        }

        internal virtual List<Property> Scope
        {
            get { return Current == null || Current.ParentProperty == null ? Grid.Roots : Current.ParentProperty.ChildList; }
        }

        /// <summary>Rows under the current one, the cursor on the first of them.</summary>
        public PropertyEnumerator Children
        {
            get
            {
                ChildEnumerator e = new ChildEnumerator(Grid, Current);
                e.MoveFirst();
                return e;
            }
        }

        public int Count
        {
            get { return Scope.Count; }
        }

        /// <summary>The parent row; Property is null at a root row.</summary>
        public PropertyEnumerator Parent
        {
            get { return new PropertyDeepEnumerator(Grid, Current == null ? null : Current.ParentProperty); }
        }

        public PropertyEnumerator RightBound
        {
            get { PropertyEnumerator e = Copy(); e.Current = null; e.Side = 1; return e; }
        }

        public PropertyEnumerator LeftBound
        {
            get { PropertyEnumerator e = Copy(); e.Current = null; e.Side = -1; return e; }
        }

        public PropertyEnumerator GetDeepEnumerator()
        {
            return new PropertyDeepEnumerator(Grid, Current);
        }

        internal virtual PropertyEnumerator Copy()
        {
            return new PropertyEnumerator(Grid, Current);
        }

        public void MoveFirst()
        {
            List<Property> scope = Scope;
            Current = scope.Count > 0 ? scope[0] : null;
            Side = Current == null ? 1 : 0;
        }

        public virtual void MoveNext()
        {
            if (Side == 1)
                return;
            List<Property> scope = Scope;
            int i = Side == -1 ? 0 : scope.IndexOf(Current) + 1;
            Current = i < scope.Count ? scope[i] : null;
            Side = Current == null ? 1 : 0;
        }

        public virtual void MovePrev()
        {
            if (Side == -1)
                return;
            List<Property> scope = Scope;
            int i = Side == 1 ? scope.Count - 1 : scope.IndexOf(Current) - 1;
            Current = i >= 0 ? scope[i] : null;
            Side = Current == null ? -1 : 0;
        }

        public static bool operator ==(PropertyEnumerator a, PropertyEnumerator b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Current == b.Current && (a.Current != null || a.Side == b.Side);
        }

        public static bool operator !=(PropertyEnumerator a, PropertyEnumerator b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as PropertyEnumerator;
        }

        public override int GetHashCode()
        {
            return Current == null ? Side : Current.GetHashCode();
        }
    }

    /// <summary>Cursor over the children of one row (or over the root rows), also past their ends.</summary>
    internal class ChildEnumerator : PropertyEnumerator
    {
        private readonly Property _parent;

        internal ChildEnumerator(PropertyGrid grid, Property parent) : base(grid, null)
        {
            _parent = parent;
        }

        internal override List<Property> Scope
        {
            get { return _parent == null ? Grid.Roots : _parent.ChildList; }
        }

        internal override PropertyEnumerator Copy()
        {
            ChildEnumerator e = new ChildEnumerator(Grid, _parent);
            e.Current = Current;
            e.Side = Side;
            return e;
        }
    }

    /// <summary>A cursor that walks every row of the grid, parents before their children.</summary>
    public class PropertyDeepEnumerator : PropertyEnumerator
    {
        internal PropertyDeepEnumerator(PropertyGrid grid, Property current) : base(grid, current)
        {
        }

        internal override PropertyEnumerator Copy()
        {
            PropertyDeepEnumerator e = new PropertyDeepEnumerator(Grid, Current);
            e.Side = Side;
            return e;
        }

        public override void MoveNext()
        {
            if (Side == 1)
                return;
            Property next;
            if (Side == -1)
                next = Grid.Roots.Count > 0 ? Grid.Roots[0] : null;
            else if (Current.ChildList.Count > 0)
                next = Current.ChildList[0];
            else
            {
                next = null;
                for (Property p = Current; p != null && next == null; p = p.ParentProperty)
                {
                    List<Property> scope = p.ParentProperty == null ? Grid.Roots : p.ParentProperty.ChildList;
                    int i = scope.IndexOf(p) + 1;
                    if (i < scope.Count)
                        next = scope[i];
                }
            }
            Current = next;
            Side = next == null ? 1 : 0;
        }

        public override void MovePrev()
        {
            if (Side == -1)
                return;
            Property prev;
            if (Side == 1)
                prev = Grid.Roots.Count > 0 ? Grid.Roots[Grid.Roots.Count - 1] : null;
            else
            {
                List<Property> scope = Scope;
                int i = scope.IndexOf(Current) - 1;
                prev = i >= 0 ? scope[i] : Current.ParentProperty;
                if (i < 0)
                {
                    Current = prev;
                    Side = prev == null ? -1 : 0;
                    return;
                }
            }
            while (prev != null && prev.ChildList.Count > 0)
                prev = prev.ChildList[prev.ChildList.Count - 1];
            Current = prev;
            Side = prev == null ? -1 : 0;
        }
    }
}
