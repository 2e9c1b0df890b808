// Stand-in for UnityEngine's AndroidJavaClass/AndroidJavaObject: the device. The game's plugin calls go to small handlers (message box, toast, MAC address, connectivity, share).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	/// <summary>
	/// Calls to Java are not made here: the constructor keeps only the class name, and each
	/// CallStatic goes to AndroidDevice.Handle, which matches the class's last dotted segment and
	/// the method against a few handlers and returns the result converted to T, or T's default
	/// where no handler gives one; Unity calls the Java method through JNI and throws
	/// AndroidJavaException for a missing one.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_class;
		public AndroidJavaObject(string className, params object[] args) { m_class = className; }
		public void CallStatic(string methodName, params object[] args) { AndroidDevice.Handle(m_class, methodName, args, typeof(void)); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevice.Handle(m_class, methodName, args, typeof(T)); }
		/// <summary>
		/// Empty in this stub; Unity's Dispose releases the Java object reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidDevice
	{
		static string s_object, s_method;
		public static bool DialogOpen { get; private set; }
		public static string DialogTitle { get; private set; }
		public static string DialogMessage { get; private set; }
		public static string DialogButton { get; private set; }

		// the open message box's button: the plugin answers with UnitySendMessage(object, method, button) on the next frame
		public static void AnswerDialog(string button)
		{
			if (!DialogOpen) { Console.WriteLine("[device] no dialog is open"); return; }
			DialogOpen = false;
			UnitySendMessage(s_object, s_method, button);
		}

		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			Engine.Post(() =>
			{
				GameObject go = GameObject.Find(objectName);
				if (go == null) Debug.LogWarning("UnitySendMessage: no object " + objectName);
				else go.SendMessage(methodName, message);
			});
		}

		internal static void ResetState() { DialogOpen = false; s_object = s_method = DialogTitle = DialogMessage = DialogButton = null; }

		static string S(object[] a, int i) { return a != null && a.Length > i ? a[i]?.ToString() : null; }

		internal static object Handle(string javaClass, string method, object[] args, Type ret)
		{
			string cls = javaClass.Split('.').Last();
			object result = null;
			switch (cls + "." + method)
			{
				case "CommonUtil._ShowMessageBox":
					DialogTitle = S(args, 0); DialogMessage = S(args, 1); DialogButton = S(args, 2);
					s_object = S(args, 3); s_method = S(args, 4);
					DialogOpen = true;
					Console.WriteLine("[dialog] " + DialogTitle + ": " + DialogMessage + " [" + DialogButton + "]");
					break;
				case "CommonUtil._CloseMessageBox":
					DialogOpen = false;
					break;
				case "CommonUtil._ToastMessage":
					Console.WriteLine("[toast] " + S(args, 0));
					break;
				case "CommonUtil._GetCountry":
					result = RegionInfo.CurrentRegion.TwoLetterISORegionName;
					break;
				case "NetworkUtil.getMACAddress":
					result = MacAddress(S(args, 0));
					break;
				case "NetworkUtil.getConnectivityStatus":
					result = Interfaces().Any() ? 1 : 0;
					break;
				case "Sharing.Send":
					Console.WriteLine("[share] " + string.Join(" | ", args ?? new object[0]));
					break;
				case "Sharing.GetDirectory":
					result = Path.Combine(Application.temporaryCachePath, "share");
					break;
				default:
					Console.WriteLine("[device] " + javaClass + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ") not handled");
					break;
			}
			if (ret == typeof(void)) return null;
			if (result == null) return ret.IsValueType ? Activator.CreateInstance(ret) : null;
			return ret.IsInstanceOfType(result) ? result : Convert.ChangeType(result, ret);
		}

		static IEnumerable<NetworkInterface> Interfaces()
		{
			return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
				&& n.OperationalStatus != OperationalStatus.Down && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
		}

		// this machine's address: the named interface if it has one, else the first one up
		static string MacAddress(string name)
		{
			NetworkInterface n = Interfaces().FirstOrDefault(i => i.Name == name) ?? Interfaces().FirstOrDefault();
			return n == null ? "" : string.Join(":", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
		}
	}
}
