/*
 * Sets up the app at launch and starts loading the home scene. It caps the frame rate, turns off
 * multitouch and copies the inspector's purchase ids into UnlockManager's four static fields,
 * using the iOS ids by default. On Android, when BUILD_RAW_APK is off, it replaces them with the
 * ids of the store the build reports. After a short wait it enters the studio module, applies the
 * saved audio setting and music volume, and creates the launch loading for SceneHome.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;


public class LaunchManager : MonoBehaviour
{
	
	[Header("ios iap id")]
	public string ios_full_version = string.Empty;
	public string ios_all_content = string.Empty;
	public string ios_all_level = string.Empty;
	public string ios_no_ads = string.Empty;

	[Header("google play iap id")]
	public string gp_full_version = string.Empty;
	public string gp_all_content = string.Empty;
	public string gp_all_level = string.Empty;
	public string gp_no_ads = string.Empty;

	[Header("amazon iap id")]
	public string amazon_full_version = string.Empty;
	public string amazon_all_content = string.Empty;
	public string amazon_all_level = string.Empty;
	public string amazon_no_ads = string.Empty;

	[Header("Other")]
	[Range(0.1f, 1f)]
	public float bgVolume = 1f;

	private IEnumerator Start()
	{
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;

		// set default iap
		UnlockManager.full_version = ios_full_version.Trim();
		UnlockManager.all_content = ios_all_content.Trim();
		UnlockManager.all_level = ios_all_level.Trim();
		UnlockManager.no_ads = ios_no_ads.Trim();
		// Init is called while the fields still hold the iOS ids; the Android branch reassigns
		// them afterwards.
		UnlockManager.instance.Init();

		// on android, pick the ids of the store in use
		if (Application.platform == RuntimePlatform.Android && !GalneTor.GameKit.DEBUG.BUILD_RAW_APK)
		{
			int platformCode = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");

			// A platformCode of 32 selects the gp_ ids; any other value selects the amazon_ ids.
			if (platformCode == 32)
			{
				UnlockManager.full_version = gp_full_version.Trim();
				UnlockManager.all_content = gp_all_content.Trim();
				UnlockManager.all_level = gp_all_level.Trim();
				UnlockManager.no_ads = gp_no_ads.Trim();
			}
			else
			{
				UnlockManager.full_version = amazon_full_version.Trim();
				UnlockManager.all_content = amazon_all_content.Trim();
				UnlockManager.all_level = amazon_all_level.Trim();
				UnlockManager.no_ads = amazon_no_ads.Trim();
			}
		}


		yield return new WaitForSeconds(0.12f);

		if(!GalneTor.GameKit.DEBUG.BUILD_RAW_APK){
			ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME+"studio", false);
		}

		// The "audio" preference defaults to 1 when it is unset, so a fresh install plays at full
		// volume and a stored 0 mutes everything.
		AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
		AudioManager.Instance.bgMusicVolume = bgVolume;

		// start loading
		Loading loading = Loading.Create("SceneHome", 0);
		loading.isLaunchLoading = true;
		loading.nextDelay = 2f;
	}
}
