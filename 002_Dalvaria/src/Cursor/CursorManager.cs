/*
 * Tracks which cursor-interactive objects lie under each of a fixed number of cursors, with the
 * highest CursorOrder first. Add, Remove and the Notify methods only set a dirty flag. Update then
 * re-sorts all objects and recomputes every cursor's Over list, while a change to one cursor's
 * rectangle or activity recomputes just that cursor. The query methods read the Over lists as of
 * the last Update, so changes are seen only after it runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Dalvaria.Cursor
{
    /// <summary>
    /// Subscribe with a CursorManager to receive when objects are picked up by the cursor for processing,
    /// update the cursor by calling CursorManager.Update when ICursorInteractive objects change their
    /// ordering, and call CursorManager.Add(ICursorInteractive) and Remove(...) appropriately - and you
    /// will receive the objects that are ACTUALLY under the cursor, taking into account ordering.
    /// </summary>
    public class CursorManager
    {
        // For ordering checkOrder
        private class OrderComparer : Comparer<ICursorInteractive>
        {
            public override int Compare(ICursorInteractive x, ICursorInteractive y)
            {
                // Gives descending order: with CursorOrder 5 and 2 this returns -3, so 5 sorts
                // first and becomes Over[0].
                return (y.CursorOrder - x.CursorOrder);
            }
        }
        private static OrderComparer comp = new OrderComparer();

        /// <summary>
        /// All registered objects. They are sorted only in Update, and only when dirty is set.
        /// </summary>
        private List<ICursorInteractive> checkOrder;

        /// <summary>
        /// A cursor rectangle is accepted only when it intersects these bounds.
        /// </summary>
        private Rectangle bounds = Rectangle.Empty;
        public Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        /// <summary>
        /// Set by any add, remove or notify. It makes the next Update re-sort and mark every cursor
        /// dirty.
        /// </summary>
        private bool dirty;

        private class Cursor
        {
            public Rectangle Rectangle;
            /// <summary>
            /// Objects under this cursor, kept in checkOrder order so the top one is first.
            /// </summary>
            public List<ICursorInteractive> Over;
            /// <summary>
            /// Starts true so each cursor is computed on the first Update.
            /// </summary>
            public bool Dirty;
            public bool Active;

            public Cursor()
            {
                Rectangle = Rectangle.Empty;
                Over = new List<ICursorInteractive>();
                Dirty = true;
                Active = false;
            }
        }

        Cursor[] cursors;

        public CursorManager(int numCursors)
        {
            checkOrder = new List<ICursorInteractive>();
            cursors = new Cursor[numCursors];
            for (int i = 0; i < numCursors; i++)
            {
                cursors[i] = new Cursor();
            }
        }

        #region Notifiers
        public void Add(ICursorInteractive interactive)
        {
            checkOrder.Add(interactive);
            dirty = true;
        }

        public void Remove(ICursorInteractive interactive)
        {
            checkOrder.Remove(interactive);
            dirty = true;
        }

        /// <summary>
        /// Notify the CursorManager that this interactive element's rectangle
        /// for selecting via the cursor will change.
        /// The CursorManager will become dirty.
        /// </summary>
        public void NotifyInteractiveRectChange(ICursorInteractive interactive)
        {
            dirty = true;
        }

        /// <summary>
        /// An order change must be reported here, because Update re-sorts only when dirty.
        /// </summary>
        public void NotifyInteractiveOrderChange(ICursorInteractive interactive)
        {
            dirty = true;
        }

        /// <summary>
        /// The argument is not read; every notifier marks the whole manager dirty.
        /// </summary>
        public void NotifyInteractiveForCursorChange(ICursorInteractive interactive)
        {
            dirty = true;
        }
        #endregion

        public void Update()
        {
            // Update cursors if dirty
            if (dirty)
            {
                checkOrder.Sort(comp);
                for (int i = 0; i < cursors.Length; i++)
                    cursors[i].Dirty = true;
                dirty = false;
            }

            // Recalculate overs for every cursor
            for (int i = 0; i < cursors.Length; i++)
            {
                // Clean cursors keep their previous Over list.
                if (!cursors[i].Dirty) continue;
                Cursor cursor = cursors[i];
                cursor.Over.Clear();
                // An inactive cursor ends up with an empty Over list.
                if (cursor.Active)
                {
                    for (int c = 0; c < checkOrder.Count; c++)
                    {
                        ICursorInteractive cur = checkOrder[c];
                        // A CursorUnique of zero or more limits the object to that cursor index; a
                        // negative value lets every cursor see it.
                        int curCursor = cur.CursorUnique >= 0 ? cur.CursorUnique : i;
                        if (curCursor != i) continue;
                        if (cursor.Rectangle.Intersects(cur.CursorRect))
                        {
                            cursor.Over.Add(cur);
                        }
                    }
                }
                cursor.Dirty = false;
            }
        }

        /// <summary>
        /// Only this cursor is recomputed on the next Update.
        /// </summary>
        public void SetCursorActive(int cursor, bool active)
        {
            cursors[cursor].Active = active;
            cursors[cursor].Dirty = true;
        }

        public Rectangle GetCursorRectangle(int cursor)
        {
            return cursors[cursor].Rectangle;
        }

        /// <summary>
        /// Returns false and keeps the old rectangle when rect does not intersect Bounds.
        /// </summary>
        public bool TrySetCursorRectangle(int cursor, Rectangle rect)
        {
            if (bounds.Intersects(rect))
            {
                cursors[cursor].Rectangle = rect;
                cursors[cursor].Dirty = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns top object, or null if none available
        /// </summary>
        public ICursorInteractive GetCursorOverTop(int cursor)
        {
            if (cursors[cursor].Over.Count == 0)
                return null;
            // Over is in sorted order, so index zero holds the highest CursorOrder.
            return cursors[cursor].Over[0];
        }

        public ICursorInteractive GetCursorOverFirst(int cursor, Predicate<ICursorInteractive> func)
        {
            var over = cursors[cursor].Over;
            for (int i = 0; i < over.Count; i++)
            {
                if (func(over[i]))
                    return over[i];
            }
            return null;
        }

        /// <summary>
        /// Appends matches in top-first order without clearing into, so a caller can reuse one
        /// list.
        /// </summary>
        public void GetCursorOverAll(int cursor, List<ICursorInteractive> into, Predicate<ICursorInteractive> func)
        {
            var over = cursors[cursor].Over;
            for (int i = 0; i < over.Count; i++)
            {
                if (func(over[i]))
                    into.Add(over[i]);
            }
        }

        /// <summary>
        /// Allocates a new list on each call.
        /// </summary>
        public List<ICursorInteractive> GetCursorOverAll(int cursor, Predicate<ICursorInteractive> func)
        {
            List<ICursorInteractive> list = new List<ICursorInteractive>();
            GetCursorOverAll(cursor, list, func);
            return list;
        }

        public int GetNumberCursors()
        {
            return cursors.Length;
        }
    }
}
