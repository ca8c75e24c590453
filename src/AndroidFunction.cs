/*
 * Connects Unity game code to the Android Java side through static methods that either post
 * numbered messages to a Java GameInstance class or call Android and Java APIs directly over JNI.
 * A static constructor captures the current activity, a Google Play games helper object and device
 * identifiers once, and later calls read those fields. Login, dialog, web view, purchase, banner
 * and alarm requests go through GameInstancePostMessage, which sends a UnityMessages code with two
 * ints and one object payload whose shape depends on the code. Queries such as screen size,
 * storage, memory, language and version are answered synchronously. Work that touches views is
 * wrapped in a runnable and handed to runOnUiThread.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public static class AndroidFunction
{
	/// <summary>
	/// Message codes sent as raw ints by GameInstancePostMessage. The Java side only receives the
	/// number, so renumbering a member changes what is sent even though the C# call sites still
	/// compile. Groups are separated by the high bits, and the trailing comments give the decimal
	/// form of each hex value.
	/// </summary>
	private enum UnityMessages
	{
		// 2013-05-17 Modfiy 提供一個 enum 配合 java 端land的 Unity Message IO
		// 2013-05-20 Modfiy 增加對Flurry紀錄與Purchase Request支援

		// Game

		GAME_SHOW_DIALOG 		   = 0,
		GAME_SHOW_RATING_DIALOG    = 1,
		GAME_SHOW_PHOTOUPLOAD_MENU = 2,
		GAME_SHOW_EXITGAME_DIALOG  = 3,
		GAME_SHOW_DATE_DIALOG      = 4,
		GAME_SHOW_LOGOUT_DIALOG    = 5,
		GAME_EXITGAME_CONFIRM = 259,
		GAME_LOGOUT_CONFIRM   = 261,

		GAME_SHOW_SERVICE	  = 262,
		/// <summary>
		/// 顯示大廳大橫幅廣告
		/// </summary>
		GAME_SHOW_BIGBANNER   = 263,
		/// <summary>
		/// 設定大廳大橫幅廣告
		/// </summary>
		GAME_SETUP_BIGBANNER  = 264,

		GAME_SHOW_ANNOUNCE    = 265,
		GAME_SETUP_ANNOUNCE   = 266,

		GAME_SET_ITEM_ALARM   = 267,
		GAME_SET_ACTION_ALARM = 268,
		GAME_CANCEL_ITEM_ALARM = 269,

		// WebView

		WEBVIEW_REFRESH 		= 0x01000000, // 16777216
		WEBVIEW_SET_VISIBILITY 	= 0x01000001, // 16777217
		WEBVIEW_SET_MARGINS 	= 0x01000002, // 16777218
		WEBVIEW_SET_FRAMES 		= 0x01000003, // 16777219

		// Communitiy Login

		FACEBOOK_LOGIN  = 0x10000000,
		FACEBOOK_LOGOUT = 0x10000001,

		YAHOO_LOGIN = 0x10000010,

		TWITTER_LOGIN  = 0x10000020,
		TWITTER_LOGOUT = 0x10000021,

		// Purchase

		PURCHASE_START = 0x20000000, // 536870912

		// 啟動App

		LAUNCH_APP = 0x30000000, // 805306368

		// 顯示 Quaritec 遊戲中心

		SHOW_QUARITEC_GAMECENTER = 0x40000000, // 1073741824

		// 管理廣告平台

		TAPJOY_QUICKPLAY       = 0x50000000, // 1342177280
		TALKINGDATA_TRACKING   = 0x50000001, // 1342177281

		PURCHASE_2_MEASY       = 0x60000001, // 1610612737
		PURCHASE_2_WEB         = 0x60000002, // 1610612738

		PURCHASE_FORTUMO       = 0x70000001, // 1879048193

		CUSTOM_DEBUG_LOG       = 0x70000002 // 1879048194
	}

	/// <summary>
	/// Holds an APK path so the install intent can be built later on the UI thread.
	/// installAppUpdateFile passes Run to runOnUiThread.
	/// </summary>
	private class UpdateApkRunnable
	{
		private string mApkPath;

		public UpdateApkRunnable(string apk_path)
		{
			mApkPath = apk_path;
		}

		/// <summary>
		/// Turns the stored path into a file URI and opens it with a VIEW intent whose MIME type is
		/// the Android package archive type. The flag value is set on the intent before
		/// startActivity is called on the current activity.
		/// </summary>
		public void Run()
		{
			AndroidJavaClass jc    = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			
			AndroidJavaObject file = new AndroidJavaObject("java/io/File", mApkPath);
			AndroidJavaObject uri  = new AndroidJavaClass("android/net/Uri").CallStatic<AndroidJavaObject>("fromFile", file);
			
			AndroidJavaObject intent = new AndroidJavaObject ("android/content/Intent", "android.intent.action.VIEW");
			intent.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
			intent.Call<AndroidJavaObject>("setFlags", 0x10000000);
			
			jo.Call("startActivity", intent);
		}
	}

	// 啟用或關閉系統UI

	private class SetFullScreenRunnable
	{
		/// <summary>
		/// Chooses between the two visibility values passed to setSystemUiVisibility in Run.
		/// </summary>
		private bool mEnabled;
		
		public SetFullScreenRunnable(bool enabled)
		{
			mEnabled = enabled;
		}

		/// <summary>
		/// Reads the activity's mUnityPlayer field and sets its system UI visibility to 5894 when
		/// enabled is true and 0 otherwise. setFullScreen calls this only through runOnUiThread,
		/// because it changes a view.
		/// </summary>
		public void Run()
		{
			AndroidJavaClass jc    = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject mUnityPlayer = jo.Get<AndroidJavaObject> ("mUnityPlayer");
			mUnityPlayer.Call("setSystemUiVisibility", mEnabled ? 5894 : 0);
		}
	}

	/// <summary>
	/// Set once in the static constructor and reused by the Google Play games sign-in methods for
	/// runOnUiThread.
	/// </summary>
	private static readonly AndroidJavaObject mActivity;
	private static readonly AndroidJavaObject mGSGooglePlayGameObj;
	private static readonly AndroidJavaClass GameInstanceClass;
	/// <summary>
	/// The three device identifiers are read once at type initialization, so their getters return
	/// the same string for the rest of the process.
	/// </summary>
	private static readonly string DEVICE_UUID;
	private static readonly string DEVICE_UUID2;
	private static readonly string DEVICE_SERIAL_ID;

	private static AndroidJavaRunnable fb = null;
	private static AndroidJavaRunnable fc = null;

	/// <summary>
	/// Runs once, before the first use of any static member. If the Java class lookups or the two
	/// UUID calls throw here, the type fails to initialize and every later call into
	/// AndroidFunction throws as well. Only the serial-number step has its own catch.
	/// </summary>
	static AndroidFunction()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		mActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		mGSGooglePlayGameObj = new AndroidJavaObject("com.ixvirex.GSGooglePlayGame", mActivity);
		GameInstanceClass = new AndroidJavaClass("com/quaritec/unity/GameInstance");
		DEVICE_UUID = GameInstance.Call<string>("getDeviceUUID");
		DEVICE_UUID2 = GameInstance.Call<string>("getDeviceUUID2");
		try
		{
			AndroidJavaClass uuid = new AndroidJavaClass("java/util/UUID");
			// The serial is lower-cased before hashing, so serials that differ only in case map to
			// the same ID.
			DEVICE_SERIAL_ID = new AndroidJavaClass("android/os/Build").GetStatic<string>("SERIAL").ToLower();
			// nameUUIDFromBytes derives a name-based UUID from the UTF-8 bytes, so the same serial
			// always yields the same UUID string. Any failure in this block leaves the ID as an
			// empty string.
			DEVICE_SERIAL_ID = uuid.CallStatic<AndroidJavaObject>("nameUUIDFromBytes", System.Text.Encoding.UTF8.GetBytes(DEVICE_SERIAL_ID)).Call<string>("toString");
		}
		catch (Exception)
		{
			DEVICE_SERIAL_ID = string.Empty;
		}
	}

	/// <summary>
	/// Not cached: each read calls getSharedInstance on the Java class again.
	/// </summary>
	private static AndroidJavaObject GameInstance
	{
		get { return GameInstanceClass.CallStatic<AndroidJavaObject>("getSharedInstance"); }
	}

	// 2013-05-17 Modfiy 新增一個發送 Unity Messages 的使用者模式型別轉型函示

	private static void GameInstancePostMessage(UnityMessages what, int arg1, int arg2, object obj)
	{
		// The enum is cast to int because only the numeric code crosses to Java. The meaning of
		// arg1, arg2 and obj depends on the code. Across this class obj is null, a string, a
		// string array or an int array.
		GameInstanceClass.CallStatic("postMessage", (int) what, arg1, arg2, obj);
	}

	public static void getFBButtonClick()
	{
		GameInstancePostMessage(UnityMessages.FACEBOOK_LOGIN, 0, 0, null);
	}

	public static void logoutFB()
	{
		GameInstancePostMessage(UnityMessages.FACEBOOK_LOGOUT, 0, 0, null);
	}

	public static void getTwitterButtonClick()
	{
		GameInstancePostMessage(UnityMessages.TWITTER_LOGIN, 0, 0, null);
	}

	public static void logoutTwitter()
	{
		GameInstancePostMessage(UnityMessages.TWITTER_LOGOUT, 0, 0, null);
	}

	public static void getYHButtonClick()
	{
		GameInstancePostMessage(UnityMessages.YAHOO_LOGIN, 0, 0, null);
	}

	public static void getGooglePlayGameServiceButtonClick()
	{
		// Both calls run inside one runnable on the UI thread, in order, so the receiver name is
		// set before signIn is called.
		mActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
			mGSGooglePlayGameObj.Call("setUnityGooglePlayGameReceiver", "Socket");
			mGSGooglePlayGameObj.Call("signIn");
		}));
	}

	public static void logoutGooglePlayGameService()
	{
		mActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
			mGSGooglePlayGameObj.Call("signOut");
		}));
	}

	public static void showDatePickerDialog(int unixtime)
	{
		// The time goes as a decimal string in the object slot, and both int arguments are zero.
		GameInstancePostMessage(UnityMessages.GAME_SHOW_DATE_DIALOG, 0, 0, unixtime.ToString());
	}

	public static string getUUID()
	{
		return DEVICE_UUID;
	}

	public static string getUUID2()
	{
		return DEVICE_UUID2;
	}

	public static string getSerialID()
	{
		return DEVICE_SERIAL_ID;
	}

	public static void showGGCenter(string session, int view)
	{
		// The view number travels in arg1 and the session string in the object slot.
		GameInstancePostMessage(UnityMessages.SHOW_QUARITEC_GAMECENTER, view, 0, session);
	}

	public static void showRating()
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_RATING_DIALOG, 0, 0, null);
	}

	public static void showAppPage()
	{
		AndroidJavaClass jc    = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaClass uri_c = new AndroidJavaClass("android/net/Uri");
		AndroidJavaObject uri  = uri_c.CallStatic<AndroidJavaObject>("parse", string.Format("market://details?id={0}", getPackageName()));
		AndroidJavaObject intent = new AndroidJavaObject("android/content/Intent", "android.intent.action.VIEW", uri);
		jo.Call("startActivity", intent);
	}

	public static void changePhotoClick(string s)
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_PHOTOUPLOAD_MENU, 0, 0, s);
	}

	public static string getAppVersion()
	{
		return GameInstance.Call<string> ("getVersionName");
	}

	public static void webViewLoadUrl(string url)
	{
		GameInstancePostMessage(UnityMessages.WEBVIEW_REFRESH, 0, 0, url);
	}
	
	public static void webViewLoadContent(string content)
	{
		// Shares the WEBVIEW_REFRESH code with webViewLoadUrl. arg1 is 1 here and 0 there, which
		// is the only thing that tells a URL from raw content.
		GameInstancePostMessage(UnityMessages.WEBVIEW_REFRESH, 1, 0, content);
	}
	
	public static void webViewSetVisibility(bool b)
	{
		// true sends 0 in arg1 and false sends 8.
		GameInstancePostMessage(UnityMessages.WEBVIEW_SET_VISIBILITY, (b ? 0 : 8), 0, null);
	}
	
	public static void webViewSetMargins(int left, int top, int right, int bottom)
	{
		// Sent as an int array in the order left, top, right, bottom, so the receiver depends on
		// that position order.
		GameInstancePostMessage(UnityMessages.WEBVIEW_SET_MARGINS, 0, 0, new int [] { left, top, right, bottom });
	}
	
	public static void webViewSetFrames(int x, int y, int width, int height)
	{
		GameInstancePostMessage(UnityMessages.WEBVIEW_SET_FRAMES, 0, 0, new int [] { x, y, width, height });
	}

	public static void buyByProductId(string session, int drt, string productId, int type)
	{
		// type goes in arg1, drt in arg2, and the session and product ID ride in a two-element
		// string array, in that order.
		GameInstancePostMessage(UnityMessages.PURCHASE_START, type, drt, new string[] { session, productId });
	}

	public static void showServicePage(string session, string domain)
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_SERVICE, 0, 0, new string [] { session, domain });
	}
	// 2013-07-12 Modify 新的 Lobby Banner 實作

	public static void setupLobbyAnnounce(string value)
	{
		GameInstancePostMessage(UnityMessages.GAME_SETUP_ANNOUNCE, 0, 0, value);
	}

	public static void showLobbyAnnounce()
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_ANNOUNCE, 0, 0, null);
	}

	public static void setupLobbyBigBanner(string serial, string click, string image, string url)
	{
		// Array positions are fixed: serial, click, image, url.
		GameInstancePostMessage(UnityMessages.GAME_SETUP_BIGBANNER, 0, 0, new string[] { serial, click, image, url });
	}

	public static void showLobbyBigBanner()
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_BIGBANNER, 0, 0, null);
	}

	// 2012-10-03 Modify 新增對於GCM推播支援

	public static string getGCMRegistrationId()
	{
		AndroidJavaClass jc    = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaClass gcm_c = new AndroidJavaClass("com/google/android/gcm/GCMRegistrar");
		AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// Static lookup on the registrar class, passing the current activity as context.
		return gcm_c.CallStatic<string>("getRegistrationId", jo);
	}

	// 2013-01-31 Modify 新增對於內建推播支援

	public static string getGSNotificationId()
	{
		return GameInstance.Call<string> ("getNotificationId");
	}

	// 2013-01-31 Modify 新增對於內建推播支援

	public static void removeGSNotificationId()
	{
		GameInstance.Call ("clearNotificationId");
	}

	// 2012-11-05 Modify 新增一個取得加密放文字

	public static string getEnc()
	{
		return GameInstance.Call<string>("getEnc");
	}

	// 2013-06-12 Modify 增加自建Analytics Log功能
	
	public static void logFunnel(int node)
	{
		AndroidJavaClass log = new AndroidJavaClass("com/ixvirex/GSFunnel");
		log.CallStatic("logEvent", node);
	}

	// 2013-06-12 Modify 設定 server id 給 Funnel Tracking System 用

	public static void setFunnelServer(string serverId)
	{
		AndroidJavaClass log = new AndroidJavaClass("com/ixvirex/GSFunnel");
		log.CallStatic("setServerId", serverId);
	}

	// 2013-06-12 Modify 設定 User Id 給 Funnel Tracking System 用

	public static void setFunnelUserId(string userId)
	{
		AndroidJavaClass log = new AndroidJavaClass("com/ixvirex/GSFunnel");
		log.CallStatic("setUserId", userId);
	}

	public static void setFunnelMemorySize(int size)
	{
		AndroidJavaClass log = new AndroidJavaClass("com/ixvirex/GSFunnel");
		log.CallStatic("setMemorySize", size);
	}

	// 2013-05-20 Modify 新增Flurry解析度紀錄用

	public static void logEvent(string name, bool isTimedEvent)
	{
		logFlurryEvent(name, isTimedEvent);
	}

	/// <summary>
	/// Builds a java.util.HashMap from the dictionary and hands it to the Flurry overload. A null
	/// dictionary still produces an empty map, so the map overload is always used here.
	/// </summary>
	public static void logEvent(string name, Dictionary<string, string> param, bool isTimedEvent)
	{
		AndroidJavaObject jo = new AndroidJavaObject("java/util/HashMap");
		
		if (param != null)
		{
			// The put method ID is looked up once before the loop, and the two-slot args array is
			// reused for each pair, so each iteration only wraps the key and value as Java strings
			// and calls put through raw JNI.
			IntPtr methodId = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> pair in param)
			{
				args[0] = new AndroidJavaObject("java/lang/String", pair.Key);
				args[1] = new AndroidJavaObject("java/lang/String", pair.Value);
				AndroidJNI.CallObjectMethod(jo.GetRawObject(), methodId, AndroidJNIHelper.CreateJNIArgArray(args));
			}
		}
		
		// Under the Conditional attribute this call disappears unless ENABLE_FLURRY is defined.
		// The map above is still built either way, because it is made in earlier statements rather
		// than in the call's arguments.
		logFlurryEvent(name, jo, isTimedEvent);
	}

	/// <summary>
	/// Unlike logEvent, a null dictionary leaves the map null, which makes endLogFlurryTimedEvent
	/// choose the name-only endTimedEvent call.
	/// </summary>
	public static void endLogTimedEvent(string name, Dictionary<string, string> param)
	{
		AndroidJavaObject jo = null;
		
		if (param != null)
		{
			jo = new AndroidJavaObject("java/util/HashMap");
			IntPtr methodId = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> pair in param)
			{
				args[0] = new AndroidJavaObject("java/lang/String", pair.Key);
				args[1] = new AndroidJavaObject("java/lang/String", pair.Value);
				AndroidJNI.CallObjectMethod(jo.GetRawObject(), methodId, AndroidJNIHelper.CreateJNIArgArray(args));
			}
		}
		
		endLogFlurryTimedEvent(name, jo);
	}

	/// <summary>
	/// Calls to these three methods are compiled out entirely, arguments included, when
	/// ENABLE_FLURRY is not defined.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_FLURRY")]
	private static void logFlurryEvent(string name, bool isTimedEvent)
	{
		AndroidJavaClass jo = new AndroidJavaClass("com/flurry/android/FlurryAgent");
		jo.CallStatic("logEvent", name, isTimedEvent);
	}

	[System.Diagnostics.Conditional("ENABLE_FLURRY")]
	private static void logFlurryEvent(string name, AndroidJavaObject map, bool isTimedEvent)
	{
		AndroidJavaClass jo = new AndroidJavaClass("com/flurry/android/FlurryAgent");
		jo.CallStatic("logEvent", name, map, isTimedEvent);
	}

	[System.Diagnostics.Conditional("ENABLE_FLURRY")]
	private static void endLogFlurryTimedEvent(string name, AndroidJavaObject map)
	{
		// A null map selects the single-argument endTimedEvent overload, so a null is never passed
		// as the parameter map.
		if (map != null)
		{
			AndroidJavaClass jo = new AndroidJavaClass("com/flurry/android/FlurryAgent");
			jo.CallStatic("endTimedEvent", name, map);
		}
		else
		{
			AndroidJavaClass jo = new AndroidJavaClass("com/flurry/android/FlurryAgent");
			jo.CallStatic("endTimedEvent", name);
		}
	}

	/// <summary>
	/// Returns 0, 7 or 10. From SDK 13 on it goes by smallestScreenWidthDp: 540 gives 0, 720 gives
	/// 7, and 800 or more gives 10.
	/// </summary>
	public static int getScreenSize()
	{
		AndroidJavaObject config = new AndroidJavaClass("android/content/res/Resources").CallStatic<AndroidJavaObject>("getSystem").Call<AndroidJavaObject>("getConfiguration");
		AndroidJavaClass build = new AndroidJavaClass("android/os/Build$VERSION");
		if (build.GetStatic<int>("SDK_INT") < 13)
		{
			// Below SDK 13 only the low four bits of screenLayout are checked. For example 0x14
			// masks to 4 and falls through to 10, while any other size value returns 0, so 7 is
			// never returned on these versions.
			int layout_size = config.Get<int>("screenLayout") & 0x0F;
			if (layout_size != 0x04) // is Large Layout ?
				return 0;
		}
		else
		{
			int smallest_width = config.Get<int>("smallestScreenWidthDp");
			if (smallest_width < 600)
				return 0;

			if (smallest_width < 800) // is 7" layout ?
				return 7;
		}
		
		return 10;
	}

	public static string getSystemLanguage()
	{
		// Returns the system configuration locale's Java toString form, such as en_US, not the
		// app's own resources.
		return new AndroidJavaClass("android/content/res/Resources").CallStatic<AndroidJavaObject>("getSystem")
			.Call<AndroidJavaObject>("getConfiguration").Get<AndroidJavaObject>("locale").Call<string>("toString");
	}

	public static string getDeviceDetail()
	{
		AndroidJavaClass build = new AndroidJavaClass("android/os/Build");
		AndroidJavaClass version = new AndroidJavaClass("android/os/Build$VERSION");
		AndroidJavaClass encoder = new AndroidJavaClass("java/net/URLEncoder");
		// Manufacturer, model and release are joined with spaces and then URL-encoded, so spaces
		// come back as plus signs, as in Maker+Model+4.4.
		return encoder.CallStatic<string>("encode", string.Format("{0} {1} {2}",
			build.GetStatic<string>("MANUFACTURER"), build.GetStatic<string>("MODEL"), version.GetStatic<string>("RELEASE")));
	}

	public static long getExternalStorageFreeSpace()
	{
		string storage_path = new AndroidJavaClass("android/os/Environment")
			.CallStatic<AndroidJavaObject>("getExternalStorageDirectory")
			.Call<string>("getAbsolutePath");

		AndroidJavaObject statfs = new AndroidJavaObject("android/os/StatFs", storage_path);
		// restat refreshes the statistics for the same path before the counts are read.
		statfs.Call("restat", storage_path);

		// Both int results are widened to long before multiplying. For example 1,000,000 blocks of
		// 4096 bytes gives 4,096,000,000, which would overflow an int product.
		long available_blocks = statfs.Call<int>("getAvailableBlocks");
		long block_size = statfs.Call<int>("getBlockSize");

		long available_size = available_blocks * block_size;

		return available_size;
	}

	/// <summary>
	/// Prefers the app's external files directory and falls back to internal storage, returning the
	/// directory's string form.
	/// </summary>
	public static string getPersistentDataPath()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject file = null;
		string data_path = string.Empty;
		
		try
		{
			// An empty type string asks for the root of the app's external files directory rather
			// than a named subfolder. It is null while external storage is unavailable, and then
			// internal storage is used.
			file = activity.Call<AndroidJavaObject>("getExternalFilesDir", string.Empty) ?? activity.Call<AndroidJavaObject>("getFilesDir");
		}
		catch (Exception)
		{
			file = activity.Call<AndroidJavaObject>("getFilesDir");
		}
		finally
		{
			// Runs after either branch, so file comes from the external files directory when that
			// call gives one and from internal storage otherwise. If the fallback call also
			// throws, file is still null here and this line throws too.
			data_path = file.Call<string>("toString");
		}
		
		return data_path;
	}

	public static long getAvailableMemorySize()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject mi = new AndroidJavaObject("android/app/ActivityManager$MemoryInfo");
		AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject service = activity.Call<AndroidJavaObject>("getSystemService", "activity");
		// getMemoryInfo fills the MemoryInfo object passed in, so availMem is read only after this
		// call.
		service.Call("getMemoryInfo", mi);
		return mi.Get<long>("availMem");
	}

	public static int getAppVersionCode()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		string packageName = activity.Call<string>("getPackageName");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject> ("getPackageManager");
		// Flags of 0 ask for the basic package info, which includes versionCode.
		AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject> ("getPackageInfo", packageName, 0);
		return packageInfo.Get<int> ("versionCode");
	}

	public static void setItemAlarm(int time, string account, string id, string message, string title, string spBackground, string haveBtn, string btnText)
	{
		// time is sent in arg1. The seven strings are positional: account, id, message, title,
		// spBackground, haveBtn, btnText.
		GameInstancePostMessage(UnityMessages.GAME_SET_ITEM_ALARM, time, 0, new string[] {
				account, id, message, title, spBackground, haveBtn, btnText
			});
	}

	public static void setActionAlarm(int time, string account, string id, string message, string title, string spBackground, string haveBtn, string btnText, string actionId)
	{
		// Same layout as setItemAlarm, with actionId appended as the eighth element.
		GameInstancePostMessage(UnityMessages.GAME_SET_ACTION_ALARM, time, 0, new string[] {
				account, id, message, title, spBackground, haveBtn, btnText, actionId
			});
	}

	public static void cancelItemAlarm(string id)
	{
		// A null id is replaced by an empty string, so the object payload is never null for this
		// code.
		GameInstancePostMessage(UnityMessages.GAME_CANCEL_ITEM_ALARM, 0, 0, id ?? string.Empty);
	}

	// 2013-10-07 Modify 啟用或關閉系統UI

	public static void setFullScreen(bool enabled)
	{
		AndroidJavaClass build_version = new AndroidJavaClass("android/os/Build$VERSION");
		// Only SDK 19 and up take this branch. On older versions the call does nothing.
		if (build_version.GetStatic<int>("SDK_INT") > 18) // KITKAT
		{
			AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("runOnUiThread", new AndroidJavaRunnable(new SetFullScreenRunnable(enabled).Run));
		}
	}

	public static int getPaymentBits()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass build_version = new AndroidJavaClass("android/os/Build$VERSION");
		AndroidJavaObject telephony = activity.Call<AndroidJavaObject>("getSystemService", "phone");
		
		// Returns 13 only when the SIM state is 5 and SDK_INT is above 10. Every other combination
		// returns 1.
		if (telephony.Call<int>("getSimState") == 5 && build_version.GetStatic<int>("SDK_INT") > 10)
			return 13;
		
		return 1;
	}

	// 2013-12-12 Modify 修改了購買系統架構, 初始化與購買整合回Unity

	// V3.5.8 Modify 修改 Google IAB Helper 初始化方法, 表示了是否要顯示Client端
	
	public static void initGoogleIabHelper(AndroidJavaProxy iab_listener)
	{
		// Each purchase method looks up the helper through getSharedInstance on every call. No
		// Java reference is kept on the C# side.
		AndroidJavaClass iab_c = new AndroidJavaClass("com/ixvirex/purchase/v3/GoogleIabHelper");
		AndroidJavaObject iab = iab_c.CallStatic<AndroidJavaObject>("getSharedInstance");
		iab.Call("initialize", iab_listener);
	}

	// 2013-12-17 Modify 修改了Measy購買系統流程, 將變更成 Unity 提供 appkey/service/account, 
	//                   UI與充值互動將與 DataRequest 分離, 由Unity端做此動作

	// V3.5.8 Modify 修改了 Measy Billing 參數

	public static void initMeasyBillingHelper(AndroidJavaProxy listener, string account, string appkey, string service, bool require_ui)
	{
		AndroidJavaClass mbs_c = new AndroidJavaClass("com/ixvirex/purchase/v3/MeasyBillingHelper");
		AndroidJavaObject mbs = mbs_c.CallStatic<AndroidJavaObject>("getSharedInstance");
		// All five values are passed straight to initialize in this order, including the
		// require_ui flag.
		mbs.Call("initialize", listener, account, appkey, service, require_ui);
	}

	// V3.5.8 Modify 修改購買物品流程

	// 2013-12-12 Modify 修改了購買系統架構, 開始購買已提供的物品,
	//                   正常情形會直接進入購買流程  , 如果有已購買物品, 則回覆已購買物品資訊給Unity端

	public static void buyGooglePlayItem(string productId, string payload)
	{
		AndroidJavaClass iab_c = new AndroidJavaClass("com/ixvirex/purchase/v3/GoogleIabHelper");
		AndroidJavaObject iab = iab_c.CallStatic<AndroidJavaObject>("getSharedInstance");
		iab.Call("startPurchase", productId, payload);
	}

	// V3.5.8 Modify 增補 consume API

	public static void consumeProductByProductID(string token)
	{
		AndroidJavaClass iab_c = new AndroidJavaClass("com/ixvirex/purchase/v3/GoogleIabHelper");
		AndroidJavaObject iab = iab_c.CallStatic<AndroidJavaObject>("getSharedInstance");
		iab.Call("consumePurchase", token);
	}

	public static void buyWebItem(string url)
	{
		GameInstancePostMessage(UnityMessages.PURCHASE_2_WEB, 0, 0, url);
	}

	public static void buyMeasyItem(string param)
	{
		GameInstancePostMessage(UnityMessages.PURCHASE_2_MEASY, 0, 0, param);
	}

	public static void buyFortumoItem(string serviceID, string secret, string display, string productName, string returnUrl)
	{
		// Five strings are sent in fixed positions: serviceID, secret, display, productName,
		// returnUrl.
		GameInstancePostMessage(UnityMessages.PURCHASE_FORTUMO, 0, 0, new string [] {
			serviceID, secret, display, productName, returnUrl
		});
	}

	public static string getFortumoLastTransaction()
	{
		return new AndroidJavaClass("com/ixvirex/purchase/v3/GSFortumo").CallStatic<string>("getLastTransaction");
	}

	public static void removeFortumoLastTransaction()
	{
		new AndroidJavaClass("com/ixvirex/purchase/v3/GSFortumo").CallStatic("removeLastTransaction");
	}

	// 2013-09-30 Modify 確認遊戲是不是透過商店下載

	public static bool isAppDownloadFromStore()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject pm = jo.Call<AndroidJavaObject>("getPackageManager");
		string pkg_name = jo.Call<string>("getPackageName");
		string installer = pm.Call<string>("getInstallerPackageName", pkg_name);
		// string.Equals accepts a null installer name, such as for an app with no recorded
		// installer, and then returns false.
		if (string.Equals("com.android.vending", installer))
			return true;
		return false;
	}

	// 2013-08-19 Modify 實作不含Unity的更新程式

	public static void installAppUpdateFile(string apk_path)
	{
		AndroidJavaClass jc    = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		// The runnable object carries the path, so the install intent is built and started later
		// on the UI thread.
		jo.Call("runOnUiThread", new AndroidJavaRunnable(new UpdateApkRunnable(apk_path).Run));
	}

	// 2013-10-22 Modify 實作android id

	public static string getAndroidID()
	{
		return GameInstance.Call<string>("getAndroidID");
	}

	public static string getPackageName()
	{
		AndroidJavaClass jc    = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject jo   = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		return jo.Call<string>("getPackageName");
	}

	public static void ShowUnityLogByCutomTag(string msg, string tag, string level)
	{
		// arg1 is 1, and the strings go in the order msg, tag, level.
		GameInstancePostMessage(UnityMessages.CUSTOM_DEBUG_LOG, 1, 0, new string[] { msg, tag, level });
	}

	public static void appExit()
	{
		AndroidJavaClass jc    = new AndroidJavaClass("android/os/Process");
		int myPid = jc.CallStatic<int> ("myPid");
		// Kills the app's own process, so nothing after this call gets to run.
		jc.CallStatic("killProcess", myPid);
	}

	// 2014-04-23 Modify 新增使用 Java 取得 Mac Addr 功能, 測試用

	private static string GetWifiMacAddress()
	{
		StringBuilder hw = new StringBuilder();
		AndroidJavaClass NetworkInterface = new AndroidJavaClass("java/net/NetworkInterface");
		AndroidJavaClass Collections = new AndroidJavaClass("java/util/Collections");
		// Collections.list turns the Java enumeration of network interfaces into a list, so it can
		// be walked by index.
		AndroidJavaObject rawInterfaces = Collections.CallStatic<AndroidJavaObject> ("list", NetworkInterface.CallStatic<AndroidJavaObject>("getNetworkInterfaces"));

		int rawInterfacesSize = rawInterfaces.Call<int>("size");
		for (int i = 0; i < rawInterfacesSize; i++)
		{
			AndroidJavaObject networkInterface = rawInterfaces.Call<AndroidJavaObject>("get", i);
			// Interfaces are matched by name, wlan0, ignoring case. All other interfaces are
			// skipped.
			if (!string.Equals("wlan0", networkInterface.Call<string>("getName"), StringComparison.OrdinalIgnoreCase))
				continue;
			
			AndroidJavaObject address = networkInterface.Call<AndroidJavaObject>("getHardwareAddress");
			// When the matching interface has no hardware address, the loop stops and the result
			// stays empty.
			if (address == null)
				break;
			
			byte[] buff = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(address.GetRawObject());
			for (int j = 0; j < buff.Length; j++)
				hw.AppendFormat (":{0:x2}", buff[j]);
			
		}

		if (hw.Length == 0)
			return string.Empty;

		// Drops the leading colon, turning ":0a:1b" into "0a:1b". The empty check above keeps this
		// from running with a length of zero.
		return hw.ToString(1, hw.Length - 1);
	}
}
