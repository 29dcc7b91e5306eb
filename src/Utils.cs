using System.Resources;

namespace FreeVideoToApp
{
  /// <summary>
  /// The window's texts: a text's translation where the resources hold one, else the text itself.
  /// </summary>
  internal static class Utils
  {
    private static readonly ResourceManager strings = new ResourceManager(typeof(Main));

    internal static string GetLocalizedString(string text)
    {
      return strings.GetString(text) ?? text;
    }
  }
}
