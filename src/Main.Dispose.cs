/*
 * Frees the form's components container on explicit disposal, then hands off to the base class.
 */
using System.Windows.Forms;
using DVDVideoSoft.Api;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor.HTMLPresets;
using DVDVideoSoft.PresetEditor.JSONPresets;
using DVDVideoSoft.Utils;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Skipped when called from a finalizer or when no container exists.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
