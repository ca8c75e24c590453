using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using AndroidDevice;
using UnityEngine;
using Xunit;

public class AndroidFunctionTests
{
	// Each test loads this device first, with its changes: the IDs that AndroidFunction reads once are these.
	private const string Base = """
		{"SDK_INT": 19, "RELEASE": "4.4.2", "MANUFACTURER": "samsung", "MODEL": "SM-T320 (8.4)", "SERIAL": "R32D1033ABC",
		"screenLayout": 84, "smallestScreenWidthDp": 800, "locale": "zh_TW", "externalStorageDirectory": "/sdcard",
		"availableBlocks": 2000000, "blockSize": 4096, "filesDir": "/data/files", "availMem": 3221225472, "simState": 5,
		"pid": 42, "packageName": "com.ixvirex.tank", "versionName": "3.5.8", "versionCode": 358,
		"installerPackageName": "com.android.vending", "deviceUUID": "u1", "deviceUUID2": "u2", "androidID": "a1"}
		""";

	/// <summary>
	/// Splits an expected block into one string per line and wraps each in prefix and suffix, so
	/// "1, 0, 0, null" becomes "GameInstance.postMessage(1, 0, 0, null)". The raw literal drops its
	/// indentation and final newline, so there is no empty last entry.
	/// </summary>
	private static string[] Lines(string text, string prefix = "", string suffix = "")
	{
		return text.Split('\n').Select(s => prefix + s + suffix).ToArray();
	}

	[Fact]
	public void MessagesPostCodeArgsAndObjectInOrder()
	{
		Device.Load(Base);
		// Each call logs exactly one postMessage line, in call order: message code, two ints, then
		// an object that is null, a string or a bracketed list.
		AndroidFunction.showRating();
		AndroidFunction.changePhotoClick("p");
		// The date value arrives as the string "1400000000", not in an int slot.
		AndroidFunction.showDatePickerDialog(1400000000);
		AndroidFunction.webViewLoadUrl("http://x");
		AndroidFunction.webViewLoadContent("<b/>");
		// Both visibility values share one code; true puts 0 and false puts 8 in the first int
		// slot.
		AndroidFunction.webViewSetVisibility(true);
		AndroidFunction.webViewSetVisibility(false);
		AndroidFunction.webViewSetMargins(1, 2, 3, 4);
		AndroidFunction.webViewSetFrames(5, 6, 7, 8);
		// buyByProductId reorders its arguments: the final 2 goes to the first int slot, 30 to the
		// second, and "s" and "gem" form the list.
		AndroidFunction.buyByProductId("s", 30, "gem", 2);
		AndroidFunction.showServicePage("s", "d");
		AndroidFunction.setupLobbyAnnounce("a");
		AndroidFunction.showLobbyAnnounce();
		AndroidFunction.setupLobbyBigBanner("1", "c", "i", "u");
		AndroidFunction.showLobbyBigBanner();
		// The alarm delay, 60 here and 90 below, fills the first int slot, and every string
		// argument goes into the list in call order.
		AndroidFunction.setItemAlarm(60, "ac", "id", "m", "t", "bg", "1", "ok");
		AndroidFunction.setActionAlarm(90, "ac", "id", "m", "t", "bg", "0", "ok", "go");
		// A null alarm id is sent as the empty string, unlike the null objects of the
		// argument-less calls.
		AndroidFunction.cancelItemAlarm(null);
		AndroidFunction.getFBButtonClick();
		AndroidFunction.logoutFB();
		AndroidFunction.getYHButtonClick();
		AndroidFunction.getTwitterButtonClick();
		AndroidFunction.logoutTwitter();
		// ShowUnityLogByCutomTag takes only strings, yet its message carries 1 in the first int
		// slot.
		AndroidFunction.ShowUnityLogByCutomTag("m", "t", "w");
		Assert.Equal(Lines("""
			1, 0, 0, null
			2, 0, 0, "p"
			4, 0, 0, "1400000000"
			16777216, 0, 0, "http://x"
			16777216, 1, 0, "<b/>"
			16777217, 0, 0, null
			16777217, 8, 0, null
			16777218, 0, 0, [1, 2, 3, 4]
			16777219, 0, 0, [5, 6, 7, 8]
			536870912, 2, 30, ["s", "gem"]
			262, 0, 0, ["s", "d"]
			266, 0, 0, "a"
			265, 0, 0, null
			264, 0, 0, ["1", "c", "i", "u"]
			263, 0, 0, null
			267, 60, 0, ["ac", "id", "m", "t", "bg", "1", "ok"]
			268, 90, 0, ["ac", "id", "m", "t", "bg", "0", "ok", "go"]
			269, 0, 0, ""
			268435456, 0, 0, null
			268435457, 0, 0, null
			268435472, 0, 0, null
			268435488, 0, 0, null
			268435489, 0, 0, null
			1879048194, 1, 0, ["m", "t", "w"]
			""", "GameInstance.postMessage(", ")"), Device.Calls);
	}

	[Fact]
	public void DeviceAnswersComeFromTheDescription()
	{
		// externalFilesDir is not in Base, so it is added here for getPersistentDataPath to
		// return.
		Device.Load(Base, """{"externalFilesDir": "/sdcard/files"}""");
		// The free space 8192000000 is availableBlocks 2000000 times blockSize 4096.
		// getDeviceDetail joins manufacturer, model and release with "+" after form-encoding, so
		// "SM-T320 (8.4)" becomes "SM-T320+%288.4%29". The L suffixes matter: object arrays
		// compare boxed values, and a boxed long never equals a boxed int.
		Assert.Equal(new object[] { "u1", "u2", "a1", "a8d59017-97eb-3b34-9064-e187c1c22772", 10, "zh_TW",
			"samsung+SM-T320+%288.4%29+4.4.2", 8192000000L, "/sdcard/files", 3221225472L, "3.5.8", 358, "com.ixvirex.tank",
			true, 13 }, new object[] { AndroidFunction.getUUID(), AndroidFunction.getUUID2(),
			AndroidFunction.getAndroidID(), AndroidFunction.getSerialID(), AndroidFunction.getScreenSize(),
			AndroidFunction.getSystemLanguage(), AndroidFunction.getDeviceDetail(), AndroidFunction.getExternalStorageFreeSpace(),
			AndroidFunction.getPersistentDataPath(), AndroidFunction.getAvailableMemorySize(), AndroidFunction.getAppVersion(),
			AndroidFunction.getAppVersionCode(), AndroidFunction.getPackageName(), AndroidFunction.isAppDownloadFromStore(),
			AndroidFunction.getPaymentBits() });

		// A null installerPackageName gives false, and simState 1 in place of 5 turns
		// getPaymentBits from 13 to 1.
		Device.Load(Base, """{"installerPackageName": null, "simState": 1}""");
		Assert.Equal((false, 1), (AndroidFunction.isAppDownloadFromStore(), AndroidFunction.getPaymentBits()));
		// With simState back at 5 but SDK_INT 10, getPaymentBits is also 1.
		Device.Load(Base, """{"SDK_INT": 10}""");
		Assert.Equal(1, AndroidFunction.getPaymentBits());
	}

	[Fact]
	public void AppActionsStartActivitiesOnTheUiThreadAndExit()
	{
		Device.Load(Base);
		// showAppPage starts its market intent, built from packageName, directly. Every later
		// action except appExit is logged just after a runOnUiThread line, so the expected log
		// pins down which actions go through the UI thread.
		AndroidFunction.showAppPage();
		AndroidFunction.installAppUpdateFile("/sdcard/u.apk");
		// true sends 5894 to setSystemUiVisibility and false sends 0.
		AndroidFunction.setFullScreen(true);
		AndroidFunction.setFullScreen(false);
		// The sign-in sets the receiver "Socket" and then calls signIn, both after a single
		// runOnUiThread.
		AndroidFunction.getGooglePlayGameServiceButtonClick();
		AndroidFunction.logoutGooglePlayGameService();
		// appExit kills the process with the pid 42 from the device description.
		AndroidFunction.appExit();
		Assert.Equal(Lines("""
			UnityPlayerActivity.startActivity(Intent { act=android.intent.action.VIEW dat=market://details?id=com.ixvirex.tank })
			UnityPlayerActivity.runOnUiThread(Runnable)
			UnityPlayerActivity.startActivity(Intent { act=android.intent.action.VIEW dat=file:///sdcard/u.apk typ=application/vnd.android.package-archive flg=0x10000000 })
			UnityPlayerActivity.runOnUiThread(Runnable)
			UnityPlayer.setSystemUiVisibility(5894)
			UnityPlayerActivity.runOnUiThread(Runnable)
			UnityPlayer.setSystemUiVisibility(0)
			UnityPlayerActivity.runOnUiThread(Runnable)
			GSGooglePlayGame.setUnityGooglePlayGameReceiver("Socket")
			GSGooglePlayGame.signIn()
			UnityPlayerActivity.runOnUiThread(Runnable)
			GSGooglePlayGame.signOut()
			Process.killProcess(42)
			"""), Device.Calls);

		// At SDK_INT 18, setFullScreen(true) logs nothing, not even a runOnUiThread, while at 19
		// above it did.
		Device.Load(Base, """{"SDK_INT": 18}""");
		AndroidFunction.setFullScreen(true);
		Assert.Empty(Device.Calls);
	}

	[Fact]
	public void BillingReachesTheHelpersUnpaidAndAnalyticsReachGSFunnel()
	{
		Device.Load(Base);
		// The proxy appears in the log by its interface name.
		var listener = new AndroidJavaProxy("com.ixvirex.purchase.v3.Listener");
		// The helper initialisers and the Google purchase and consume calls go straight to the
		// helpers, while the Measy, web and Fortumo purchases post messages.
		AndroidFunction.initGoogleIabHelper(listener);
		AndroidFunction.buyGooglePlayItem("gem", "pl");
		AndroidFunction.consumeProductByProductID("tok");
		AndroidFunction.initMeasyBillingHelper(listener, "ac", "key", "svc", true);
		AndroidFunction.buyMeasyItem("m");
		AndroidFunction.buyWebItem("w");
		AndroidFunction.buyFortumoItem("1", "2", "3", "4", "5");
		// Reading the last Fortumo transaction returns null and leaves no line in the log.
		Assert.Null(AndroidFunction.getFortumoLastTransaction());
		AndroidFunction.removeFortumoLastTransaction();
		// Each funnel call passes its single argument through unchanged.
		AndroidFunction.logFunnel(3);
		AndroidFunction.setFunnelServer("s1");
		AndroidFunction.setFunnelUserId("u");
		AndroidFunction.setFunnelMemorySize(512);
		// Flurry is compiled out: these reach nothing.
		AndroidFunction.logEvent("e", true);
		AndroidFunction.logEvent("e", new Dictionary<string, string> { { "k", "v" } }, false);
		AndroidFunction.endLogTimedEvent("e", null);
		Assert.Equal(Lines("""
			GoogleIabHelper.initialize(com.ixvirex.purchase.v3.Listener)
			GoogleIabHelper.startPurchase("gem", "pl")
			GoogleIabHelper.consumePurchase("tok")
			MeasyBillingHelper.initialize(com.ixvirex.purchase.v3.Listener, "ac", "key", "svc", true)
			GameInstance.postMessage(1610612737, 0, 0, "m")
			GameInstance.postMessage(1610612738, 0, 0, "w")
			GameInstance.postMessage(1879048193, 0, 0, ["1", "2", "3", "4", "5"])
			GSFortumo.removeLastTransaction()
			GSFunnel.logEvent(3)
			GSFunnel.setServerId("s1")
			GSFunnel.setUserId("u")
			GSFunnel.setMemorySize(512)
			"""), Device.Calls);
	}

	/// <summary>
	/// Before API 13 the size follows screenLayout: 0x14 gives 10 and 0x13 gives 0. From 13 on it
	/// follows smallestScreenWidthDp: below 600 gives 0, 600 to 799 gives 7, and 800 up gives 10,
	/// whatever the layout.
	/// </summary>
	[Theory]
	[InlineData(12, 0x14, 300, 10)]
	[InlineData(12, 0x13, 900, 0)]
	[InlineData(13, 4, 599, 0)]
	[InlineData(13, 4, 600, 7)]
	[InlineData(19, 0, 799, 7)]
	[InlineData(19, 0, 800, 10)]
	public void ScreenSizeIsByLayoutBeforeApi13AndBySmallestWidthFrom13(int sdk, int layout, int width, int size)
	{
		// $$ raw interpolation uses double braces for holes, so the JSON's single braces stay
		// literal.
		Device.Load(Base, $$"""{"SDK_INT": {{sdk}}, "screenLayout": {{layout}}, "smallestScreenWidthDp": {{width}}}""");
		Assert.Equal(size, AndroidFunction.getScreenSize());
	}

	[Fact]
	public void SerialIdIsTheNameUuidOfTheLowercasedSerialOrEmpty()
	{
		// This serial differs from Base's only in letter case, yet gives the same ID that
		// getSerialID returns above, so case does not change the result.
		Assert.Equal("a8d59017-97eb-3b34-9064-e187c1c22772", FreshSerialId("""{"SERIAL": "r32d1033ABC"}"""));
		// A null serial gives the empty string rather than null or an exception.
		Assert.Equal("", FreshSerialId("""{"SERIAL": null}"""));
	}

	// AndroidFunction reads the serial once: a fresh copy of its assembly reads it again.
	private static string FreshSerialId(string change)
	{
		// A collectible load context with no name loads the AndroidFunction assembly a second
		// time, with its own fresh static state.
		var asm = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(AndroidFunction).Assembly.Location);
		// If Device is in that assembly, the fresh copy is used; otherwise GetType returns null
		// and the shared Device is loaded instead.
		var device = asm.GetType(typeof(Device).FullName) ?? typeof(Device);
		// Load takes a params array, so through reflection the two descriptions must go in as one
		// string[] argument.
		device.GetMethod("Load").Invoke(null, new object[] { new[] { Base, change } });
		return (string) asm.GetType("AndroidFunction").GetMethod("getSerialID").Invoke(null, null);
	}

	/// <summary>
	/// Worked numbers: 2000000 × 4096 = 8192000000 and 2147483647 × 65536 = 140737488289792. Both
	/// are beyond int, so the product has to be formed as a long.
	/// </summary>
	[Theory]
	[InlineData(2000000, 4096, 8192000000L)]
	[InlineData(int.MaxValue, 65536, 140737488289792L)]
	public void FreeStorageIsBlocksTimesBlockSizeWithoutOverflow(int blocks, int blockSize, long bytes)
	{
		Device.Load(Base, $$"""{"availableBlocks": {{blocks}}, "blockSize": {{blockSize}}}""");
		Assert.Equal(bytes, AndroidFunction.getExternalStorageFreeSpace());
	}

	[Fact]
	public void DataPathIsTheExternalFilesDirOrInternalWhenThatThrowsOrIsUnavailable()
	{
		Device.Load(Base, """{"externalFilesDir": "/sdcard/files"}""");
		Assert.Equal("/sdcard/files", AndroidFunction.getPersistentDataPath());
		// Without an externalFilesDir entry, as in Base, and with a null one below, the path falls
		// back to filesDir, "/data/files".
		Device.Load(Base);
		Assert.Equal("/data/files", AndroidFunction.getPersistentDataPath());
		Device.Load(Base, """{"externalFilesDir": null}""");
		Assert.Equal("/data/files", AndroidFunction.getPersistentDataPath());
	}
}
