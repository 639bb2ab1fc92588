// Stand-in for DevExpress.XtraBars (not served by any registry): popup menus on a WinForms
// ContextMenuStrip, whose items raise ItemClick and HighlightedLinkChanged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void HighlightedLinkChangedEventHandler(object sender, HighlightedLinkChangedEventArgs e);

    public class HighlightedLinkChangedEventArgs : EventArgs
    {
        public HighlightedLinkChangedEventArgs(BarItemLink link)
        {
            Link = link;
        }

        public BarItemLink Link { get; }
    }

    public class BarManager
    {
        readonly ToolTipController toolTipController = new ToolTipController();

        public event HighlightedLinkChangedEventHandler HighlightedLinkChanged;

        public ToolTipController GetToolTipController()
        {
            return toolTipController;
        }

        internal void OnHighlightedLinkChanged(BarItemLink link)
        {
            HighlightedLinkChanged?.Invoke(this, new HighlightedLinkChangedEventArgs(link));
        }
    }

    public abstract class BarItem
    {
        /// <summary>
        /// This stub ignores the manager, and Id stays 0 unless set. In DevExpress this constructor
        /// adds the item to the manager's Items and gives it an Id.
        /// </summary>
        protected BarItem(BarManager manager, string caption)
        {
            Caption = caption;
        }

        public int Id { get; set; }
        public object Tag { get; set; }
        public string Caption { get; set; }

        public event ItemClickEventHandler ItemClick;

        public void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem(BarManager manager, string caption) : base(manager, caption) { }
    }

    public class BarSubItem : BarItem
    {
        public BarSubItem(BarManager manager, string caption) : base(manager, caption) { }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; }

        // This stand-in has no bars: every link is in a menu.
        public bool IsLinkInMenu => true;
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        public BarItemLink Add(BarItem item)
        {
            return Add(item, false);
        }

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = new BarItemLink(item, beginGroup);
            base.Add(link);
            return link;
        }
    }

    public class PopupMenu
    {
        ContextMenuStrip strip;

        public PopupMenu(BarManager manager)
        {
            Manager = manager;
        }

        public BarManager Manager { get; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public bool Visible => strip != null && strip.Visible;

        /// <summary>
        /// This stub builds a new ContextMenuStrip from ItemLinks on each call and disposes of the
        /// previous one. Links added after a call therefore appear only the next time the menu is
        /// shown.
        /// </summary>
        public void ShowPopup(Point point)
        {
            strip?.Dispose();
            strip = new ContextMenuStrip();
            Fill(strip.Items, ItemLinks);
            strip.Show(point);
        }

        void Fill(ToolStripItemCollection items, BarItemLinkCollection links)
        {
            foreach (BarItemLink link in links)
            {
                if (link.BeginGroup && items.Count > 0) items.Add(new ToolStripSeparator());

                ToolStripMenuItem menuItem = new ToolStripMenuItem(link.Item.Caption);
                menuItem.MouseEnter += (sender, e) => Manager.OnHighlightedLinkChanged(link);
                menuItem.MouseLeave += (sender, e) => Manager.OnHighlightedLinkChanged(null);

                BarSubItem subItem = link.Item as BarSubItem;
                if (subItem != null) Fill(menuItem.DropDownItems, subItem.ItemLinks);
                else menuItem.Click += (sender, e) => link.Item.PerformClick();

                items.Add(menuItem);
            }
        }
    }
}
