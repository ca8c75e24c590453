// Stands in for the Android device behind Unity's JNI classes: only the Java classes and members that AndroidFunction calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;

namespace AndroidDevice
{
	/// <summary>
	/// A Java object on the device: its class (slash form), its fields, and the text of value-like
	/// classes (File, Uri, Locale, UUID, StatFs path).
	/// </summary>
	public class JavaObject
	{
		public readonly string Class;
		public readonly string Text;
		public readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

		public JavaObject(string cls, string text = null)
		{
			Class = cls.Replace('.', '/');
			Text = text;
		}

		public override string ToString()
		{
			// As Android prints an Intent and Java a HashMap.
			if (Class == "android/content/Intent")
				return "Intent { " + string.Join(" ", Fields.Select(f => f.Key + "=" + f.Value)) + " }";
			if (Class == "java/util/HashMap")
				return "{" + string.Join(", ", Fields.Select(f => f.Key + "=" + f.Value)) + "}";
			return Text ?? Class.Replace('/', '.');
		}
	}

	/// <summary>
	/// The device: every answer comes from the loaded description (a flat JSON object whose keys
	/// are the Java names: SDK_INT, SERIAL, screenLayout, availMem, ... and the getters' names:
	/// packageName for getPackageName, ...); a key it lacks makes the Java call that reads it
	/// throw. What is handed to the Java side is appended to Calls.
	/// </summary>
	public static class Device
	{
		private static Dictionary<string, object> mDescription = new Dictionary<string, object>();

		/// <summary>The calls handed to the Java side, in order, e.g. GameInstance.postMessage(1, 0, 0, null).</summary>
		public static readonly List<string> Calls = new List<string>();

		/// <summary>Loads a description; the keys of a later one override those of an earlier one. Clears Calls.</summary>
		public static void Load(params string[] descriptions)
		{
			mDescription = new Dictionary<string, object>();
			Calls.Clear();
			foreach (string json in descriptions)
			{
				JsonData data = JsonMapper.ToObject(json);
				foreach (string key in data.Keys)
					mDescription[key] = Plain(data[key]);
			}
		}

		public static void LoadFile(string path)
		{
			Load(File.ReadAllText(path));
		}

		private static object Plain(JsonData d)
		{
			if (d == null) return null;
			if (d.IsString) return (string) d;
			if (d.IsInt) return (int) d;
			if (d.IsLong) return (long) d;
			if (d.IsBoolean) return (bool) d;
			return (double) d;
		}

		private static object Value(string key)
		{
			object value;
			if (!mDescription.TryGetValue(key, out value))
				throw new InvalidOperationException("The device description has no " + key + ".");
			return value;
		}

		private static string Simple(string cls)
		{
			return cls.Substring(cls.LastIndexOf('/') + 1);
		}

		public static string ClassOf(object obj)
		{
			return obj is JavaObject ? ((JavaObject) obj).Class : "java/lang/String";
		}

		public static object New(string cls, object[] a)
		{
			JavaObject o = new JavaObject(cls, a.Length == 1 ? a[0] as string : null);
			switch (Simple(o.Class))
			{
			case "String": return (string) a[0];
			case "Intent":
				o.Fields["act"] = a[0];
				if (a.Length > 1) o.Fields["dat"] = a[1];
				return o;
			case "File": case "StatFs": case "GSGooglePlayGame": case "HashMap": case "ActivityManager$MemoryInfo":
				return o;
			}
			throw new MissingMethodException(cls, "<init>");
		}

		public static object GetStatic(string cls, string field)
		{
			switch (Simple(cls.Replace('.', '/')))
			{
			case "UnityPlayer":
				if (field != "currentActivity") break;
				JavaObject activity = new JavaObject("com/unity3d/player/UnityPlayerActivity");
				activity.Fields["mUnityPlayer"] = new JavaObject("com/unity3d/player/UnityPlayer");
				return activity;
			case "Build": case "Build$VERSION":
				return Value(field);
			}
			throw new MissingFieldException(cls, field);
		}

		public static object Get(object obj, string field)
		{
			object value;
			if (obj is JavaObject && ((JavaObject) obj).Fields.TryGetValue(field, out value))
				return value;
			throw new MissingFieldException(ClassOf(obj), field);
		}

		public static object CallStatic(string cls, string method, object[] a)
		{
			return Invoke(cls.Replace('.', '/'), null, method, a);
		}

		public static object Call(object obj, string method, object[] a)
		{
			return Invoke(ClassOf(obj), obj as JavaObject, method, a);
		}

		private static object Invoke(string cls, JavaObject self, string m, object[] a)
		{
			switch (Simple(cls) + "." + m)
			{
			// What the game's Java side, the billing helpers and the analytics take: recorded.
			case "GameInstance.postMessage": case "GameInstance.clearNotificationId":
			case "GSFunnel.logEvent": case "GSFunnel.setServerId": case "GSFunnel.setUserId": case "GSFunnel.setMemorySize":
			case "FlurryAgent.logEvent": case "FlurryAgent.endTimedEvent":
			case "GSGooglePlayGame.setUnityGooglePlayGameReceiver": case "GSGooglePlayGame.signIn": case "GSGooglePlayGame.signOut":
			case "GoogleIabHelper.initialize": case "GoogleIabHelper.startPurchase": case "GoogleIabHelper.consumePurchase":
			case "MeasyBillingHelper.initialize": case "GSFortumo.removeLastTransaction":
			case "UnityPlayerActivity.startActivity": case "UnityPlayer.setSystemUiVisibility": case "Process.killProcess":
				Calls.Add(Simple(cls) + "." + m + "(" + string.Join(", ", a.Select(Show)) + ")");
				return null;
			case "UnityPlayerActivity.runOnUiThread":
				Calls.Add(Simple(cls) + "." + m + "(Runnable)");
				((Action) a[0])();
				return null;
			// The helpers never report a purchase.
			case "GSFortumo.getLastTransaction":
				return null;
			case "GameInstance.getSharedInstance": case "GoogleIabHelper.getSharedInstance": case "MeasyBillingHelper.getSharedInstance":
			case "Resources.getSystem":
				return new JavaObject(cls);
			case "UnityPlayerActivity.getPackageManager":
				return new JavaObject("android/content/pm/PackageManager");
			// Getters answered by the description key named after them (getDeviceUUID: deviceUUID).
			case "GameInstance.getDeviceUUID": case "GameInstance.getDeviceUUID2": case "GameInstance.getAndroidID":
			case "GameInstance.getVersionName": case "GameInstance.getNotificationId": case "GameInstance.getEnc":
			case "GCMRegistrar.getRegistrationId": case "UnityPlayerActivity.getPackageName": case "PackageManager.getInstallerPackageName":
				return Value(char.ToLowerInvariant(m[3]) + m.Substring(4));
			case "PackageManager.getPackageInfo":
				JavaObject info = new JavaObject("android/content/pm/PackageInfo");
				info.Fields["versionCode"] = Value("versionCode");
				return info;
			case "Resources.getConfiguration":
				JavaObject config = new JavaObject("android/content/res/Configuration");
				config.Fields["screenLayout"] = Value("screenLayout");
				config.Fields["smallestScreenWidthDp"] = Value("smallestScreenWidthDp");
				config.Fields["locale"] = new JavaObject("java/util/Locale", (string) Value("locale"));
				return config;
			case "UnityPlayerActivity.getSystemService":
				return (string) a[0] == "activity" ? new JavaObject("android/app/ActivityManager")
					: (string) a[0] == "phone" ? new JavaObject("android/telephony/TelephonyManager") : null;
			case "ActivityManager.getMemoryInfo":
				((JavaObject) a[0]).Fields["availMem"] = Value("availMem");
				return null;
			case "TelephonyManager.getSimState":
				return Value("simState");
			case "Process.myPid":
				return Value("pid");
			case "Environment.getExternalStorageDirectory": case "UnityPlayerActivity.getExternalFilesDir": case "UnityPlayerActivity.getFilesDir":
				string path = (string) Value(char.ToLowerInvariant(m[3]) + m.Substring(4));
				return path == null ? null : new JavaObject("java/io/File", path);
			case "StatFs.restat":
				return null;
			case "StatFs.getAvailableBlocks":
				return Value("availableBlocks");
			case "StatFs.getBlockSize":
				return Value("blockSize");
			case "Uri.parse":
				return new JavaObject(cls, (string) a[0]);
			case "Uri.fromFile":
				return new JavaObject(cls, "file://" + ((JavaObject) a[0]).Text);
			case "Intent.setDataAndType":
				self.Fields["dat"] = a[0];
				self.Fields["typ"] = a[1];
				return self;
			case "Intent.setFlags":
				self.Fields["flg"] = "0x" + ((int) a[0]).ToString("x");
				return self;
			// The JDK's own work.
			case "File.getAbsolutePath": case "File.toString": case "Uri.toString": case "Locale.toString": case "UUID.toString":
				return self.Text;
			case "UUID.nameUUIDFromBytes":
				return new JavaObject(cls, NameUuid((byte[]) a[0]));
			case "URLEncoder.encode":
				return UrlEncode((string) a[0]);
			case "HashMap.put":
				object old;
				self.Fields.TryGetValue((string) a[0], out old);
				self.Fields[(string) a[0]] = a[1];
				return old;
			}
			throw new MissingMethodException(cls.Replace('/', '.'), m);
		}

		/// <summary>java.util.UUID.nameUUIDFromBytes: MD5, then version 3 and the IETF variant.</summary>
		private static string NameUuid(byte[] name)
		{
			byte[] h = MD5.HashData(name);
			h[6] = (byte) ((h[6] & 0x0f) | 0x30);
			h[8] = (byte) ((h[8] & 0x3f) | 0x80);
			string x = Convert.ToHexString(h).ToLowerInvariant();
			return string.Join("-", x.Substring(0, 8), x.Substring(8, 4), x.Substring(12, 4), x.Substring(16, 4), x.Substring(20));
		}

		/// <summary>java.net.URLEncoder.encode in UTF-8: letters, digits and .-*_ stay, space is +.</summary>
		private static string UrlEncode(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (char.IsAsciiLetterOrDigit((char) b) || ".-*_".IndexOf((char) b) >= 0)
					sb.Append((char) b);
				else if (b == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		private static string Show(object v)
		{
			if (v == null) return "null";
			if (v is string) return "\"" + ((string) v).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			if (v is bool) return (bool) v ? "true" : "false";
			if (v is IEnumerable) return "[" + string.Join(", ", ((IEnumerable) v).Cast<object>().Select(Show)) + "]";
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}
	}
}
