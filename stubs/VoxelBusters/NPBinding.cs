// Stand-in for VoxelBusters Native Plugins: NPBinding.UI's alert dialog (shown as the device stand-in's message box, answered with the console's `dialog`), NPBinding.Utility's store link, NPSettings.
using UnityEngine;

namespace VoxelBusters.NativePlugins.UI
{
	public delegate void AlertDialogCompletion(string buttonPressed);
}

namespace VoxelBusters.NativePlugins
{
	public class NativeUI
	{
		public void ShowAlertDialogWithSingleButton(string title, string message, string button, UI.AlertDialogCompletion onCompletion)
		{
			VoxelBusters.Utility.NativeDialogReceiver.Show(title, message, button, onCompletion);
		}
	}

	public class Utility
	{
		/// <summary>
		/// Builds the Play Store market link on every platform, unlike the plugin, whose iOS build
		/// opens the App Store page for the ID.
		/// </summary>
		public void OpenStoreLink(string applicationID) { UnityEngine.Application.OpenURL("market://details?id=" + applicationID); }
	}

	public class ApplicationSettings
	{
		public string StoreIdentifier { get { return UnityEngine.Application.identifier; } }
	}

	public static class NPSettings
	{
		public static readonly ApplicationSettings Application = new ApplicationSettings();
	}
}

namespace VoxelBusters.Utility
{
	// the object the native dialog answers (UnitySendMessage) with the button pressed
	public class NativeDialogReceiver : MonoBehaviour
	{
		const string ObjectName = "NPBinding";
		NativePlugins.UI.AlertDialogCompletion m_completion;

		internal static void Show(string title, string message, string button, NativePlugins.UI.AlertDialogCompletion completion)
		{
			GameObject go = GameObject.Find(ObjectName);
			if (go == null)
			{
				go = new GameObject(ObjectName);
				DontDestroyOnLoad(go);
			}
			NativeDialogReceiver receiver = go.GetComponent<NativeDialogReceiver>() ?? go.AddComponent<NativeDialogReceiver>();
			receiver.m_completion = completion;
			new AndroidJavaClass("CommonUtil").CallStatic("_ShowMessageBox", title, message, button, ObjectName, "OnAlertDialogClosed");
		}

		void OnAlertDialogClosed(string button)
		{
			var completion = m_completion;
			m_completion = null;
			completion?.Invoke(button);
		}
	}
}

public static class NPBinding
{
	public static readonly VoxelBusters.NativePlugins.NativeUI UI = new VoxelBusters.NativePlugins.NativeUI();
	public static readonly VoxelBusters.NativePlugins.Utility Utility = new VoxelBusters.NativePlugins.Utility();
}
