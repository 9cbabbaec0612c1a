/*
 * Shows a DmItem's text, and every instance shares one static context menu built once in the
 * static constructor. When the menu opens on a DmText, it stores that control's DmItem in a static
 * field and rewrites the first two headers. The click handlers read that field and mostly post
 * named events through EventHub; copying writes the clipboard directly. When the menu closes, the
 * stored item is cleared later at background priority.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Torlatro.DmEngine;
using Torlatro.EventService;

namespace Zensatec.Player.Controls
{
    public class DmText : DmTextBase
    {
        private static ContextMenu _menu;
        /// <summary>
        /// Holds the item the shared menu was last opened on. It is set on Opened and cleared once
        /// Closed has been handled, and the click handlers read it.
        /// </summary>
        private static DmItem currentDmItem;

        public DmItem DmItem { get; set; }

        static DmText()
        {
            _menu = new ContextMenu();
            var item = new MenuItem();
            var itemUser = new MenuItem();

            // The user ID is shown only in this item's header, set on Opened; the click itself
            // posts no item data.
            itemUser.Click += async (sender, args) =>
            {
                await EventHub.Enqueue("ShowUserDanmaku", "用户弹幕");
            };

            var item1 = new MenuItem { Header = "复制(_C)" };
            item1.Click += async (sender, args) =>
            {
                // Reads the item stored by Opened. Because Closed defers its reset, a click
                // handled as the menu closes still finds the item here.
                Clipboard.SetText(currentDmItem.Message);
                await EventHub.Enqueue("Info", "已复制弹幕到剪贴板");
            };

            var itemInput = new MenuItem { Header = "填入输入框(_I)" };
            itemInput.Click += async (sender, args) =>
            {
                await EventHub.Enqueue("SetInputText", currentDmItem.Message);
                await EventHub.Enqueue("Info", "已填入输入框");
            };

            var item2 = new MenuItem { Header = "复制弹幕池ID(_D)" };
            item2.Click += async (sender, args) =>
            {
                await EventHub.Enqueue("CopyText", currentDmItem.Pool);
                await EventHub.Enqueue("Info", "已复制弹幕池ID到剪贴板");
            };

            var item3 = new MenuItem { Header = "举报(_R)" };
            item3.Click += async (sender, args) =>
            {
                await EventHub.Enqueue("ReportDanmaku", currentDmItem);
            };

            var item5 = new MenuItem { Header = "关于(_A)" };
            item5.Click += async (sender, args) =>
            {
                await EventHub.Enqueue<object>("ShowAbout", null);
            };

            _menu.Opened += (sender, args) =>
            {
                var contextMenu = sender as ContextMenu;
                // PlacementTarget is how the one shared menu tells which instance was
                // right-clicked; other targets leave both headers and the item as they were.
                var dmText = contextMenu?.PlacementTarget as DmText;
                if (dmText == null)
                {
                    return;
                }

                currentDmItem = dmText.DmItem;
                var text = dmText.ContentText;
                // A 25-character text becomes its first 18 characters plus "...", 21 in all. A
                // text of 20 or fewer characters is kept whole.
                item.Header = text.Length > 20
                    ? text.Substring(0, 18) + "..."
                    : text;
                itemUser.Header = "用户ID: " + dmText.DmItem.UserID.ToString();
            };
            _menu.Closed += (sender, args) =>
            {
                // Captured so the deferred reset clears the item only if no newer Opened has
                // replaced it in the meantime.
                var closedItem = currentDmItem;
                _menu.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (currentDmItem == closedItem)
                    {
                        currentDmItem = null;
                    }
                }), DispatcherPriority.Background);
                (sender as ContextMenu)?.SetValue(TagProperty, null);
            };

            _menu.Items.Add(item);
            _menu.Items.Add(itemUser);
            _menu.Items.Add(new Separator());
            _menu.Items.Add(item1);
            _menu.Items.Add(itemInput);
            _menu.Items.Add(item2);
            _menu.Items.Add(new Separator());
            _menu.Items.Add(item3);
            _menu.Items.Add(new Separator());
            _menu.Items.Add(item5);
        }

        public DmText()
        {
            Content = null;
            Content = m_textBlock;
            HorizontalAlignment = HorizontalAlignment.Center;
            // Assigns the single static menu, so every instance uses the same menu items.
            ContextMenu = _menu;
        }
    }
}
