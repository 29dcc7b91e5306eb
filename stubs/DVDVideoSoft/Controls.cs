// Stand-in for the maker's DVDVideoSoft.Controls library: the two-line preset combo, the file list and the
// image buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;

namespace DVDVideoSoft.Controls
{
    public class CustomListItemRow
    {
        public CustomListItemRow(string text) { Text = text; }
        public string Text { get; private set; }
    }

    /// <summary>A combo item: the object it stands for and the rows it shows.</summary>
    public class CustomListItem<T> where T : CustomListItemRow
    {
        public CustomListItem(object obj, params T[] rows) { Object = obj; Rows = new List<T>(rows); }
        public object Object { get; private set; }
        public List<T> Rows { get; private set; }
        public override string ToString() { return Rows.Count > 0 ? Rows[0].Text : ""; }
    }

    public static class GuiLib
    {
        public static IList<CustomListItem<CustomListItemRow>> CreateCustomItemsList(IList<Preset> presets)
        {
            List<CustomListItem<CustomListItemRow>> items = new List<CustomListItem<CustomListItemRow>>();
            foreach (Preset preset in presets)
                items.Add(new CustomListItem<CustomListItemRow>(preset, new CustomListItemRow(preset.Name), new CustomListItemRow(preset.Description)));
            return items;
        }

        public static void UpdateImage(this Button button, Bitmap image)
        {
            button.Image = image;
            button.ImageAlign = ContentAlignment.MiddleLeft;
        }
    }

    /// <summary>A combo box that shows each item in two lines: name and description.</summary>
    public class DoubleCombo : ComboBox
    {
        public DoubleCombo()
        {
            Line1Font = Font;
            Line2Font = Font;
            PreciseHeight = 30;
        }

        public bool DynamicItemHeight { get; set; }
        public Font Line1Font { get; set; }
        public Font Line2Font { get; set; }
        /// <summary>The height of an item; the drop-down list's height follows ItemHeight.</summary>
        public int PreciseHeight { get { return ItemHeight; } set { ItemHeight = value; } }

        public void SetItems(IList<CustomListItem<CustomListItemRow>> items)
        {
            BeginUpdate();
            Items.Clear();
            foreach (CustomListItem<CustomListItemRow> item in items)
                Items.Add(item);
            EndUpdate();
        }

        public int IndexOf(object obj)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Equals((Items[i] as CustomListItem<CustomListItemRow>).Object, obj))
                    return i;
            return -1;
        }

        public void AdjustTheme() { Invalidate(); }

        public void OnSystemThemeChanged(bool visualStylesEnabled) { FlatStyle = visualStylesEnabled ? FlatStyle.Standard : FlatStyle.Flat; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            CustomListItem<CustomListItemRow> item = e.Index >= 0 ? Items[e.Index] as CustomListItem<CustomListItemRow> : null;
            if (item != null)
            {
                // The closed box is one line high: it shows the name only.
                int y = e.Bounds.Top, lines = (e.State & DrawItemState.ComboBoxEdit) != 0 ? 1 : 2;
                using (Brush brush = new SolidBrush(e.ForeColor))
                    for (int i = 0; i < item.Rows.Count && i < lines; i++)
                    {
                        Font font = i == 0 ? Line1Font : Line2Font;
                        e.Graphics.DrawString(item.Rows[i].Text, font, brush, e.Bounds.Left + 2, y);
                        y += font.Height;
                    }
            }
            e.DrawFocusRectangle();
        }
    }

    /// <summary>The file list: a details list view that can draw the window's background behind its rows.</summary>
    public class SkinListView : ListView
    {
        public bool DrawBackgroundImage { get; set; }

        public void SetBackground(Bitmap background)
        {
            BackgroundImage = DrawBackgroundImage ? background : null;
        }

        public void Refresh(bool eraseBackground)
        {
            if (eraseBackground)
                Invalidate();
            Refresh();
        }
    }
}
