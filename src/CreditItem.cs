/*
 * Fills one credits row from InfoSettings developer entry i, hiding each label whose field is
 * empty and otherwise copying the field into it.
 */
using UnityEngine;

public class CreditItem: MonoBehaviour {
	public UILabel empoloymentLabel;
	public UILabel nameNameLabel;
	public UILabel nameLastNameLabel;

	public void UpdateLabel(int i) {
		if(string.IsNullOrEmpty(InfoSettings.Instance.developerInfo[i].employment)) {
			this.empoloymentLabel.gameObject.SetActive(false);
		} else {
			this.empoloymentLabel.text = InfoSettings.Instance.developerInfo[i].employment;
		}
		if(InfoSettings.Instance.developerInfo[i].employment.Contains("Copyright")) {
			this.empoloymentLabel.color = Color.white;
		}
		if(string.IsNullOrEmpty(InfoSettings.Instance.developerInfo[i].name)) {
			this.nameNameLabel.gameObject.SetActive(false);
		} else {
			this.nameNameLabel.text = InfoSettings.Instance.developerInfo[i].name;
		}
		if(string.IsNullOrEmpty(InfoSettings.Instance.developerInfo[i].lastName)) {
			this.nameLastNameLabel.gameObject.SetActive(false);
		} else {
			this.nameLastNameLabel.text = this.LocalizationDescription(InfoSettings.Instance.developerInfo[i].lastName);
		}
	}

	/// <summary>
	/// Replaces the ###VERSION### token with Version.BundleVersion; text without the token is
	/// returned unchanged.
	/// </summary>
	private string LocalizationDescription(string text) {
		if(text.Contains("###VERSION###")) {
			return text.Replace("###VERSION###", Version.BundleVersion.ToString());
		}
		return text;
	}
}
