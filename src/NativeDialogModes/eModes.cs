using UnityEngine;

namespace NativeDialogModes
{
	/// <summary>
	/// Mode of the native share dialog; numbering starts at zero.
	/// </summary>
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE = 0, 			// Спиок из шареров с возможностью выбора
		FAST_APP_SWITCH_SHARE_DIALOG, 		// Диалог с одним шарером. При нажатии кнопки, соцсеть открывается приложением
	}
}
