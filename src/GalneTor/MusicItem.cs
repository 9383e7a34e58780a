/*
 * Binds a Toggle to a saved mute flag: the toggle being on means muted, and PlayerPrefs key
 * "audio" holds 1 for sound on and 0 for muted.
 */
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

namespace GalneTor
{
[RequireComponent(typeof(Toggle))]
public class MusicItem : MonoBehaviour
{

	void Start ()
	{
		
		// With no saved value the default is 1, so the toggle starts off and sound is on.
		int audioSetting = PlayerPrefs.GetInt ("audio", 1);
		this.GetComponent<Toggle> ().isOn = audioSetting == 0;
		this.GetComponent<Toggle> ().onValueChanged.AddListener (OnAudioChange);
	}

	void OnAudioChange (bool isMuted)
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button_common", 1f, 0f);

		this.GetComponent<Toggle> ().isOn = isMuted;
		PlayerPrefs.SetInt ("audio", isMuted ? 0 : 1);
		// Volume is set straight to 0 or 1, with no level in between.
		AudioListener.volume = isMuted ? 0 : 1;
		PlayerPrefs.Save();
	
		
	}


}
}
