/*
 * Lets the player pick local or cloud progress after a sync conflict, showing each side's last
 * passed level and sync date, then broadcasts DesyncLocal or DesyncCloud and closes.
 */
using P31.PlayerProgress;
using System.Collections.Generic;
using System.Globalization;

public class DesyncPopup : Popup
{
	public UILabel localLevel;
	public UILabel cloudLevel;
	public UILabel localDate;
	public UILabel cloudDate;
	
	Dictionary<string, string> cultureInfoKeys = new Dictionary<string, string>() 
	{
		{ "English", "en-US" },
		{ "German", "de-DE" },
		{ "Portuguese", "pt-BR" },
		{ "Spanish", "es-ES" },
		{ "Russian", "ru-RU" },
		{ "Ukrainian", "uk-UA" },

	};
	
    public void Local()
    {
		Messenger.Broadcast("DesyncLocal");
		
		SM_ClosePopup();
    }

    public void Cloud()
    {		
		Messenger.Broadcast("DesyncCloud");
		
		SM_ClosePopup();
    }

    void Start()
    {
		localLevel.text = ProgressSyncer.Instance.currentProgressData.LastPassedLevel().ToString();
		cloudLevel.text = ProgressSyncer.Instance.progressResponse.progressData.LastPassedLevel().ToString();
		
		// Dates follow the current UI language; a language missing from cultureInfoKeys makes the
		// dictionary lookup throw KeyNotFoundException.
		CultureInfo provider = new CultureInfo(cultureInfoKeys[Localization.language]);
		
		localDate.text = ProgressSyncer.Instance.currentProgressData.SyncTime.ToString("dd MMM yyyy", provider);
		cloudDate.text = ProgressSyncer.Instance.progressResponse.progressData.SyncTime.ToString("dd MMM yyyy", provider);
    }
}
