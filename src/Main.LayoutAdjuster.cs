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
      private object mainForm;
      private int savedComboLeft;
      private bool lastThemeState;

      public override void Init(Form owner)
      {
        base.Init(owner);
        mainForm = form as Main;
        initialDimensions[(string)GetName(((Main)mainForm).txtOutputDir)] = GetWidth(((Main)mainForm).txtOutputDir);
        initialDimensions[GetColumn(GetColumns(((Main)mainForm).fileList), 0).ToString()] = GetColumnWidth(GetColumn(GetColumns(((Main)mainForm).fileList), 0));
        initialLocations[(string)GetName(((Main)mainForm).txtOutputDir)] = GetLocation(((Main)mainForm).txtOutputDir);
        initialDimensions[(string)GetName(((Main)mainForm).cmbProfile)] = GetWidth(((Main)mainForm).cmbProfile);
      }
      public void ShiftSettingsControl(bool borderless)
      {
        if (borderless)
        {
          SetLocation(((Main)mainForm).txtOutputDir, new Point(initialLocations[(string)GetName(((Main)mainForm).txtOutputDir)].X + 5, initialLocations[(string)GetName(((Main)mainForm).txtOutputDir)].Y));
          SetWidth(((Main)mainForm).txtOutputDir, (initialDimensions[(string)GetName(((Main)mainForm).txtOutputDir)] - 5));
        }
        else
        {
          SetLocation(((Main)mainForm).txtOutputDir, new Point(initialLocations[(string)GetName(((Main)mainForm).txtOutputDir)].X, initialLocations[(string)GetName(((Main)mainForm).txtOutputDir)].Y - 4));
          SetWidth(((Main)mainForm).txtOutputDir, (initialDimensions[(string)GetName(((Main)mainForm).txtOutputDir)] + 4));
        }
      }
      protected override void AdjustOnThemeChange(bool borderless)
      {
        if (borderless == lastThemeState)
        {
          if (borderless)
          {
            ((Main)mainForm).fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(mainForm), GetLocation(((Main)mainForm).fileList).X, GetLocation(((Main)mainForm).fileList).Y, GetWidth(((Main)mainForm).fileList), GetHeight(((Main)mainForm).fileList)));
          }
          else
          {
            ((Main)mainForm).fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(mainForm), GetLocation(((Main)mainForm).fileList).X - 2, GetLocation(((Main)mainForm).fileList).Y, GetWidth(((Main)mainForm).fileList), GetHeight(((Main)mainForm).fileList)));
            if (GetBackgroundImage(mainForm) == null)
            {
              RefreshControl(((Main)mainForm).fileList);
            }
          }
        }
        lastThemeState = borderless;
      }
      public override void AdjustOnDpiChange()
      {
        if (((LocalizableForm)mainForm).dpiX > 96f)
        {
          SetHeight(((Main)mainForm).btnAction1, GetTop(((Main)mainForm).cmbFormat) + GetHeight(((Main)mainForm).cmbFormat) - GetTop(((Main)mainForm).btnAction1) + 1);
          ((Main)mainForm).cmbProfile.PreciseHeight = 34;
        }
      }
      public override void Adjust(bool borderless, bool themeChanged)
      {
        if (themeChanged)
        {
          ((Main)mainForm).cmbProfile.OnSystemThemeChanged(((DvsMain)mainForm).visualStylesEnabled);
          AdjustOnThemeChange(borderless);
        }
        ShiftSettingsControl(borderless);
        AdjustOnDpiChange();
      }
      public void UpdateListColumn()
      {
        if (GetItemCount(GetItems(((Main)mainForm).fileList)) > 0)
        {
          Rectangle bounds = GetItemBounds(GetItem(GetItems(((Main)mainForm).fileList), 0));
          if (bounds.Height * GetItemCount(GetItems(((Main)mainForm).fileList)) > GetHeight(((Main)mainForm).fileList))
          {
            ((Main)mainForm).fileList.DrawBackgroundImage = false;
            SetColumnWidth(GetColumn(GetColumns(((Main)mainForm).fileList), 0), initialDimensions[GetColumn(GetColumns(((Main)mainForm).fileList), 0).ToString()] - 22);
            return;
          }
        }
        ((Main)mainForm).fileList.DrawBackgroundImage = true;
        SetColumnWidth(GetColumn(GetColumns(((Main)mainForm).fileList), 0), initialDimensions[GetColumn(GetColumns(((Main)mainForm).fileList), 0).ToString()]);
      }
      public void AdjustProfileCombo(bool singleCategory)
      {
        if (savedComboLeft == 0)
        {
          savedComboLeft = GetLocation(((Main)mainForm).cmbProfile).X;
        }
        int shift = (savedComboLeft - GetLocation(((Main)mainForm).cmbProfile).X);
        SetLocation(((Main)mainForm).cmbProfile, new Point(savedComboLeft, GetLocation(((Main)mainForm).cmbProfile).Y));
        SetSize(((Main)mainForm).cmbProfile, new Size(GetSize(((Main)mainForm).cmbProfile).Width - shift,
            GetSize(((Main)mainForm).cmbProfile).Height));
        if (initialDimensions[(string)GetName(((Main)mainForm).cmbProfile)] == 0)
        {
          initialDimensions[(string)GetName(((Main)mainForm).cmbProfile)] = GetWidth(((Main)mainForm).cmbProfile);
        }
        if (singleCategory)
        {
          SetVisible(((Main)mainForm).lblPreset, false);
          SetVisible(((Main)mainForm).cmbFormat, false);
          SetWidth(((Main)mainForm).cmbProfile, initialDimensions[(string)GetName(((Main)mainForm).cmbProfile)] + (GetLocation(((Main)mainForm).cmbProfile).X - GetLocation(((Main)mainForm).cmbFormat).X));
          SetLocation(((Main)mainForm).cmbProfile, new Point(GetLocation(((Main)mainForm).cmbFormat).X, GetLocation(((Main)mainForm).cmbProfile).Y));
        }
      }
      public void SetSingleCategoryMode(bool singleCategory)
      {
        AdjustProfileCombo(singleCategory);
      }
      public void DoWork()
      {
        UpdateListColumn();
      }
      public void Invoke()
      {
        UpdateListColumn();
      }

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
