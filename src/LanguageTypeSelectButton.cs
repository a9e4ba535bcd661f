/*
 * Builds one button in a language list, showing the localized name of its language. The button for
 * the current system language is restyled and disabled. A click on any other button asks for
 * confirmation and then sends the language code to a listener by message name.
 */
using UnityEngine;

public class LanguageTypeSelectButton : MonoBehaviour
{
	public UILabel language;

	private GameObject eventListenerObject;
	private string listenerFuncName;
	public string languageType;
	/// <summary>
	/// True only for the current system language; OnChangelanguage uses it to ignore clicks.
	/// </summary>
	private bool selectedLanguage;

	void Start ()
	{
	}
	
	void Update ()
	{
	}

	public void SetData(string languageType, GameObject eventListenerObject, string listenerFuncName)
	{
		this.languageType = languageType;
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;

		// The label text comes from the string key "UI_LanguageType_" followed by the language
		// code.
		language.text = StringDatabase.GetString("UI_LanguageType_" + languageType);

		if(languageType == Common.GetSystemLanguage().ToString())
		{
			selectedLanguage = true;
			GetComponent<UIButton>().normalSprite = "lobbyButtonWhite";
			GetComponent<UIButton>().disabledSprite = "lobbyButtonWhite";
			GetComponent<UIButton>().hoverSprite = "lobbyButtonWhite";
			GetComponent<UIButton>().pressedSprite = "lobbyButtonWhite_down";
			GetComponentInChildren<UISprite>().color = Assets.Scripts.Util.FMUtil.ColorPercentFromBinary(255f, 248f, 0f, 200f);
			// Turning off the UIButton component stops hover and press effects on the active
			// language.
			GetComponent<UIButton>().enabled = false;
		}
	}
	
	public void OnChangelanguage()
	{
		if(selectedLanguage == true)
			return;

		// Changelanguage runs only if the user confirms the dialog.
		DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_LanguageChangeMsg"), DialogController.DialogType.CONFIRM_CANCEL, Changelanguage);
	}

	public void Changelanguage()
	{
		if(eventListenerObject != null && listenerFuncName != string.Empty)
		{
			// DontRequireReceiver keeps the send from raising an error when the listener has no
			// matching method.
			eventListenerObject.SendMessage(listenerFuncName, languageType, SendMessageOptions.DontRequireReceiver);
		}
	}
}
