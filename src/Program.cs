using System;
using System.Windows.Forms;

namespace FreeVideoToApp
{
  /// <summary>
  /// Entry point: a class named Main cannot hold a method Main.
  /// </summary>
  internal static class Program
  {
    [STAThread]
    private static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new FreeVideoToApp.Main());
    }
  }
}
