// The "android" screen of the example: AndroidFunction's jobs, as the game calls them, on the device that a description gives.
using System;
using System.Collections.Generic;
using AndroidDevice;
using UnityEngine;

static class AndroidExample
{
	/// <summary>
	/// Takes the file path itself rather than parsed JSON and passes it to Device.LoadFile before
	/// any AndroidFunction call. The getters come first and each prints one line. The actions after
	/// them print nothing themselves. Device.Calls is listed only at the very end.
	/// </summary>
	public static void Run(string inputPath)
	{
		Device.LoadFile(inputPath);

		// Each answer prints under the name of the function that produced it, so the output reads
		// as name: value in this fixed order.
		Show("getUUID", AndroidFunction.getUUID());
		Show("getUUID2", AndroidFunction.getUUID2());
		Show("getSerialID", AndroidFunction.getSerialID());
		Show("getAndroidID", AndroidFunction.getAndroidID());
		Show("getScreenSize", AndroidFunction.getScreenSize());
		Show("getSystemLanguage", AndroidFunction.getSystemLanguage());
		Show("getDeviceDetail", AndroidFunction.getDeviceDetail());
		Show("getExternalStorageFreeSpace", AndroidFunction.getExternalStorageFreeSpace());
		Show("getPersistentDataPath", AndroidFunction.getPersistentDataPath());
		Show("getAvailableMemorySize", AndroidFunction.getAvailableMemorySize());
		Show("getAppVersion", AndroidFunction.getAppVersion());
		Show("getAppVersionCode", AndroidFunction.getAppVersionCode());
		Show("getPackageName", AndroidFunction.getPackageName());
		Show("isAppDownloadFromStore", AndroidFunction.isAppDownloadFromStore());
		Show("getPaymentBits", AndroidFunction.getPaymentBits());
		Show("getGCMRegistrationId", AndroidFunction.getGCMRegistrationId());
		Show("getFortumoLastTransaction", AndroidFunction.getFortumoLastTransaction());

		// From here on the return values, if any, are not printed. These calls show up only in the
		// Device.Calls listing after appExit.
		AndroidFunction.showRating();
		AndroidFunction.showDatePickerDialog(1400000000);
		AndroidFunction.webViewLoadUrl("http://localhost/notice");
		AndroidFunction.webViewSetMargins(0, 80, 0, 0);
		AndroidFunction.webViewSetVisibility(true);
		AndroidFunction.setupLobbyAnnounce("announce");
		AndroidFunction.setItemAlarm(3600, "player1", "7", "Your item is ready", "Tank", "bg", "1", "OK");
		AndroidFunction.cancelItemAlarm(null);
		AndroidFunction.getFBButtonClick();
		AndroidFunction.buyByProductId("session", 30, "gem_100", 2);
		AndroidFunction.ShowUnityLogByCutomTag("ready", "Tank", "info");

		AndroidFunction.showAppPage();
		AndroidFunction.installAppUpdateFile("/storage/emulated/0/Download/update.apk");
		AndroidFunction.setFullScreen(true);
		AndroidFunction.getGooglePlayGameServiceButtonClick();

		AndroidFunction.initGoogleIabHelper(new AndroidJavaProxy("com.ixvirex.purchase.v3.Listener"));
		AndroidFunction.buyGooglePlayItem("gem_100", "payload");
		AndroidFunction.logFunnel(3);
		AndroidFunction.logEvent("lobby", new Dictionary<string, string> { { "mode", "destroy" } }, false);
		AndroidFunction.appExit();

		Console.WriteLine("Recorded calls:");
		// Enumerated once, after every call above has run. Each entry prints on its own line,
		// indented by two spaces.
		foreach (string call in Device.Calls)
			Console.WriteLine("  " + call);
	}

	/// <summary>
	/// The object is joined to the string by concatenation, which uses its ToString. A null answer
	/// falls back to the word null, so every getter still prints a line.
	/// </summary>
	private static void Show(string name, object answer)
	{
		Console.WriteLine(name + ": " + (answer ?? "null"));
	}
}
