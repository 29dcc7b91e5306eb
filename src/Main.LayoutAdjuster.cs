/*
 * Adjusts the positions and sizes of the main form's controls to suit the border mode, the visual
 * theme, the screen DPI and how many files are listed. The nested adjuster records the starting
 * width and location of the output directory box, the width of the file list's first column and
 * the width of the profile combo in Init. Later calls work from those recorded values rather than
 * the current ones, so calling them again does not add up offsets. Adjust runs the theme step only
 * when the theme changed, then always shifts the output box and applies DPI tweaks. The static
 * helpers below cast plain object arguments to WinForms types and forward property reads, writes
 * and event subscriptions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Controls;


namespace FreeVideoToApp
{
  public sealed partial class Main : DvsMain
  {
    private class LayoutAdjuster : LayoutAdjusterBase
    {
      /// <summary>
      /// The owner form cast to Main in Init; it stays null until Init runs, so every other member
      /// needs Init to have been called first.
      /// </summary>
      private Main mainForm;
      /// <summary>
      /// Left edge of the profile combo, taken on the first AdjustProfileCombo call; zero means it
      /// has not been taken yet.
      /// </summary>
      private int savedComboLeft;
      /// <summary>
      /// Border mode passed to the previous AdjustOnThemeChange call; it starts false.
      /// </summary>
      private bool lastThemeState;

      public override void Init(Form owner)
      {
        // The base initialisation runs before the form field is read and before any geometry is
        // recorded.
        base.Init(owner);
        mainForm = form as Main;
        initialDimensions[(string)GetName(mainForm.txtOutputDir)] = GetWidth(mainForm.txtOutputDir);
        // The key is the column header's string form, and UpdateListColumn builds the same
        // expression to look the width up, so the header must stay unchanged between the two
        // calls.
        initialDimensions[GetColumn(GetColumns(mainForm.fileList), 0).ToString()] = GetColumnWidth(GetColumn(GetColumns(mainForm.fileList), 0));
        initialLocations[(string)GetName(mainForm.txtOutputDir)] = GetLocation(mainForm.txtOutputDir);
        initialDimensions[(string)GetName(mainForm.cmbProfile)] = GetWidth(mainForm.cmbProfile);
      }
      public void ShiftSettingsControl(bool borderless)
      {
        if (borderless)
        {
          // Borderless mode moves the box 5 px right and narrows it by 5 px, so its right edge
          // stays put: X 100 and width 300 give X 105 and width 295, right edge 400.
          SetLocation(mainForm.txtOutputDir, new Point(initialLocations[(string)GetName(mainForm.txtOutputDir)].X + 5, initialLocations[(string)GetName(mainForm.txtOutputDir)].Y));
          SetWidth(mainForm.txtOutputDir, (initialDimensions[(string)GetName(mainForm.txtOutputDir)] - 5));
        }
        else
        {
          // Bordered mode lifts the box 4 px and widens it by 4 px: Y 50 and width 300 give Y 46
          // and width 304.
          SetLocation(mainForm.txtOutputDir, new Point(initialLocations[(string)GetName(mainForm.txtOutputDir)].X, initialLocations[(string)GetName(mainForm.txtOutputDir)].Y - 4));
          SetWidth(mainForm.txtOutputDir, (initialDimensions[(string)GetName(mainForm.txtOutputDir)] + 4));
        }
      }
      protected override void AdjustOnThemeChange(bool borderless)
      {
        // The list background is clipped again only when the mode matches the previous call's
        // mode; a first call with true is skipped because lastThemeState starts false.
        if (borderless == lastThemeState)
        {
          if (borderless)
          {
            // Cuts out the part of the form's background image that lies under the list's bounds
            // and hands it to the list as its background; the cast needs the image to be a Bitmap.
            mainForm.fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(mainForm), GetLocation(mainForm.fileList).X, GetLocation(mainForm.fileList).Y, GetWidth(mainForm.fileList), GetHeight(mainForm.fileList)));
          }
          else
          {
            // In bordered mode the cut-out starts 2 px further left than the list's X.
            mainForm.fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(mainForm), GetLocation(mainForm.fileList).X - 2, GetLocation(mainForm.fileList).Y, GetWidth(mainForm.fileList), GetHeight(mainForm.fileList)));
            // With no form background image set, the list is repainted explicitly.
            if (GetBackgroundImage(mainForm) == null)
            {
              RefreshControl(mainForm.fileList);
            }
          }
        }
        lastThemeState = borderless;
      }
      public override void AdjustOnDpiChange()
      {
        // Applies only above 96 DPI. The button's height is set so its bottom falls 1 px below the
        // format combo's bottom: combo top 40 and height 25 with button top 30 give height 36.
        if (mainForm.dpiX > 96f)
        {
          SetHeight(mainForm.btnAction1, GetTop(mainForm.cmbFormat) + GetHeight(mainForm.cmbFormat) - GetTop(mainForm.btnAction1) + 1);
          mainForm.cmbProfile.PreciseHeight = 34;
        }
      }
      public override void Adjust(bool borderless, bool themeChanged)
      {
        if (themeChanged)
        {
          // The combo is told about the theme change before the list background is clipped again.
          mainForm.cmbProfile.OnSystemThemeChanged(mainForm.visualStylesEnabled);
          AdjustOnThemeChange(borderless);
        }
        ShiftSettingsControl(borderless);
        AdjustOnDpiChange();
      }
      public void UpdateListColumn()
      {
        // The total list height is estimated as the first item's height times the item count; an
        // empty list skips the check and takes the restore path.
        if (GetItemCount(GetItems(mainForm.fileList)) > 0)
        {
          Rectangle bounds = GetItemBounds(GetItem(GetItems(mainForm.fileList), 0));
          // With 20 px rows, 12 items give 240 px, which is more than a 200 px list, so the column
          // is narrowed by 22 px and background drawing is turned off.
          if (bounds.Height * GetItemCount(GetItems(mainForm.fileList)) > GetHeight(mainForm.fileList))
          {
            mainForm.fileList.DrawBackgroundImage = false;
            SetColumnWidth(GetColumn(GetColumns(mainForm.fileList), 0), initialDimensions[GetColumn(GetColumns(mainForm.fileList), 0).ToString()] - 22);
            return;
          }
        }
        mainForm.fileList.DrawBackgroundImage = true;
        SetColumnWidth(GetColumn(GetColumns(mainForm.fileList), 0), initialDimensions[GetColumn(GetColumns(mainForm.fileList), 0).ToString()]);
      }
      public void AdjustProfileCombo(bool singleCategory)
      {
        // The first call records the left edge; later calls put the combo back there and take the
        // distance it had moved off its width.
        if (savedComboLeft == 0)
        {
          savedComboLeft = GetLocation(mainForm.cmbProfile).X;
        }
        // With a saved left edge of 200 and the combo now at 120, shift is -80 and width 300
        // becomes 380, keeping the right edge in place.
        int shift = (savedComboLeft - GetLocation(mainForm.cmbProfile).X);
        SetLocation(mainForm.cmbProfile, new Point(savedComboLeft, GetLocation(mainForm.cmbProfile).Y));
        SetSize(mainForm.cmbProfile, new Size(GetSize(mainForm.cmbProfile).Width - shift,
            GetSize(mainForm.cmbProfile).Height));
        // A zero recorded width is replaced with the current one.
        if (initialDimensions[(string)GetName(mainForm.cmbProfile)] == 0)
        {
          initialDimensions[(string)GetName(mainForm.cmbProfile)] = GetWidth(mainForm.cmbProfile);
        }
        if (singleCategory)
        {
          SetVisible(mainForm.lblPreset, false);
          SetVisible(mainForm.cmbFormat, false);
          // The width is computed before the combo moves, because it uses the combo's current X:
          // profile X 200, format X 120 and recorded width 220 give width 300, then the combo
          // moves to X 120.
          SetWidth(mainForm.cmbProfile, initialDimensions[(string)GetName(mainForm.cmbProfile)] + (GetLocation(mainForm.cmbProfile).X - GetLocation(mainForm.cmbFormat).X));
          SetLocation(mainForm.cmbProfile, new Point(GetLocation(mainForm.cmbFormat).X, GetLocation(mainForm.cmbProfile).Y));
        }
      }
      public void SetSingleCategoryMode(bool singleCategory)
      {
        AdjustProfileCombo(singleCategory);
      }

      /// <summary>
      /// Each helper casts its argument directly, so an argument of the wrong type throws
      /// InvalidCastException; GetName returns object, so callers cast it back to string for
      /// dictionary keys.
      /// </summary>
      internal static object GetName(object e)
      {
        return ((Control)e).Name;
      }
      internal static int GetWidth(object e)
      {
        return ((Control)e).Width;
      }
      internal static object GetColumns(object e)
      {
        return ((ListView)e).Columns;
      }
      internal static object GetColumn(object e, int o)
      {
        // The index must be within the collection, or the indexer throws.
        return ((ListView.ColumnHeaderCollection)e)[o];
      }
      internal static int GetColumnWidth(object e)
      {
        return ((ColumnHeader)e).Width;
      }
      internal static Point GetLocation(object e)
      {
        return ((Control)e).Location;
      }
      internal static void SetLocation(object e, Point o)
      {
        ((Control)e).Location = o;
      }
      internal static void SetWidth(object e, int o)
      {
        ((Control)e).Width = o;
      }
      internal static object GetBackgroundImage(object e)
      {
        return ((Control)e).BackgroundImage;
      }
      internal static int GetHeight(object e)
      {
        return ((Control)e).Height;
      }
      internal static void RefreshControl(object e)
      {
        ((Control)e).Refresh();
      }
      internal static int GetTop(object e)
      {
        return ((Control)e).Top;
      }
      internal static void SetHeight(object e, int o)
      {
        ((Control)e).Height = o;
      }
      internal static object GetItems(object e)
      {
        return ((ListView)e).Items;
      }
      internal static int GetItemCount(object e)
      {
        return ((ListView.ListViewItemCollection)e).Count;
      }
      internal static object GetItem(object e, int o)
      {
        return ((ListView.ListViewItemCollection)e)[o];
      }
      internal static Rectangle GetItemBounds(object e)
      {
        return ((ListViewItem)e).Bounds;
      }
      internal static void SetColumnWidth(object e, int o)
      {
        ((ColumnHeader)e).Width = o;
      }
      internal static Size GetSize(object e)
      {
        return ((Control)e).Size;
      }
      internal static void SetSize(object e, Size o)
      {
        ((Control)e).Size = o;
      }
      internal static void SetVisible(object e, bool o)
      {
        ((Control)e).Visible = o;
      }
    }
    /// <summary>
    /// Static helpers that attach handlers or set properties; the handler argument must be the
    /// exact delegate type named in each cast.
    /// </summary>
    internal static void AddSelectedIndexChangedHandler(object e, object o)
    {
      ((ListView)e).SelectedIndexChanged += (EventHandler)o;
    }
    internal static void AddDragDropHandler(object e, object o)
    {
      ((Control)e).DragDrop += (DragEventHandler)o;
    }
    internal static void AddDragEnterHandler(object e, object o)
    {
      ((Control)e).DragEnter += (DragEventHandler)o;
    }
    internal static void AddMouseUpHandler(object e, object o)
    {
      ((Control)e).MouseUp += (MouseEventHandler)o;
    }
    internal static Color GetControlColor()
    {
      return SystemColors.Control;
    }
    internal static Color GetWindowColor()
    {
      return SystemColors.Window;
    }
    internal static void AddKeyUpHandler(object e, object o)
    {
      ((Control)e).KeyUp += (KeyEventHandler)o;
    }
    internal static void AddLeaveHandler(object e, object o)
    {
      ((Control)e).Leave += (EventHandler)o;
    }
    /// <summary>
    /// Needs a ContainerControl, such as a form or user control.
    /// </summary>
    internal static void SetAutoScaleMode(object e, AutoScaleMode o)
    {
      ((ContainerControl)e).AutoScaleMode = o;
    }
    internal static object GetControls(object e)
    {
      return ((Control)e).Controls;
    }
    internal static void AddControl(object e, object o)
    {
      ((Control.ControlCollection)e).Add((Control)o);
    }
    internal static void SetFormBorderStyle(object e, FormBorderStyle o)
    {
      ((Form)e).FormBorderStyle = o;
    }
    internal static void SetMaximizeBox(object e, bool o)
    {
      ((Form)e).MaximizeBox = o;
    }
    internal static void SetControlName(object e, object o)
    {
      ((Control)e).Name = (string)o;
    }
    internal static void AddActivatedHandler(object e, object o)
    {
      ((Form)e).Activated += (EventHandler)o;
    }
    internal static void AddLoadHandler(object e, object o)
    {
      ((Form)e).Load += (EventHandler)o;
    }
    internal static void AddShownHandler(object e, object o)
    {
      ((Form)e).Shown += (EventHandler)o;
    }
    /// <summary>
    /// This method and ResumeFormLayout both call ResumeLayout, and the flag chooses whether
    /// pending layout runs right away.
    /// </summary>
    internal static void ResumeChildLayout(object e, bool o)
    {
      ((Control)e).ResumeLayout(o);
    }
    internal static void ResumeFormLayout(object e, bool o)
    {
      ((Control)e).ResumeLayout(o);
    }
    internal static void PerformControlLayout(object e)
    {
      ((Control)e).PerformLayout();
    }

  }
}
