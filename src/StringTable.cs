/*
 * Maps numeric ids to fixed texts. Ids 1914, 2024 and 2030 all give the platform's directory
 * separator ("\" on Windows, "/" on Unix).
 */
using System.IO;

namespace FreeVideoToApp
{
  /// <summary>
  /// The program's string table.
  /// </summary>
  internal static class StringTable
  {
    internal static string Get(int id)
    {
      switch (id)
      {
        case 1802: return "ShowLogo";
        case 1856: return "Can't copy preset file ";
        case 1900: return " to ";
        case 1908: return ".";
        case 1914:
        case 2024:
        case 2030: return Path.DirectorySeparatorChar.ToString();
        case 1920: return "_broken";
        case 1952: return "UpdateButtonsState: extender checks the buttons";
        case 2036: return "ApplyCulture: ";
        case 2102: return "Culture applied";
        case 2182: return "ApplyTheme: ";
        case 2254: return "Theme applied";
        case 2326: return "Processing cancelled";
        case 2406: return "The converter is missing: install ffmpeg (ffmpeg and ffprobe) and start the program again.";
        case 2432: return "SetCulture: ";
        case 2470: return "Default";
        case 2476: return "Culture set";
        // Any id not listed yields an empty string instead of an error.
        default: return string.Empty;
      }
    }
  }
}
