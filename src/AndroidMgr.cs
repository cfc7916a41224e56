/*
 * Reads the device's Android ID through Unity's JNI bridge, and holds a LitJson round trip that
 * maps a dictionary onto testclass and logs the result.
 */
using Qarth;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace SydaTia.Game
{
	public class AndroidMgr : TSingleton<AndroidMgr>
	{
		/// <summary>
		/// Goes from UnityPlayer.currentActivity to its ContentResolver and passes that with the
		/// "android_id" key to Settings.Secure.getString.
		/// </summary>
		public string GetAndroidID()
		{
			AndroidJavaClass unityPlayerCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject acObj = unityPlayerCls.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaObject contentResolver = acObj.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass settingSecure = new AndroidJavaClass("android.provider.Settings$Secure");
			return settingSecure.CallStatic<string>("getString", contentResolver, "android_id");
		}

		public void test()
		{
			Dictionary<string, object> datas = new Dictionary<string, object>();
			datas.Add("test01" , "test01111");
			datas.Add("test02" , "test0222");

			// The dictionary keys match testclass's public field names, so ToJson followed by
			// ToObject fills test01 and test02.
			testclass clas = JsonMapper.ToObject<testclass> (JsonMapper.ToJson (datas));

			Log.e (clas == null);
			if (clas != null)
			{
				Log.e ("clas.test01  =  " + clas.test01);
			}
		}
	}

	public class testclass
	{
		public string test01;
		public string test02;
	}
}
