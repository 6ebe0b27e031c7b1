using UnityEngine;
using UnityEngine.UI;

public class WC_LanguageSelectWindow : WindowController
{
    public RectTransform LanguageButtonPanel;
    public GameObject prefab_LanguageSelectButton;

    public void OpenLanguageSelectWindow()
    {
        // Destroy all language selection buttons
        foreach (RectTransform T in LanguageButtonPanel)
        {
            // Destroy is deferred to the end of the frame, so iterating the children here is not
            // disturbed. Clearing first stops reopening the window from stacking duplicate
            // buttons.
            Destroy(T.gameObject);
        }

        // Get list of all languages
        var languageList = I2.Loc.LocalizationManager.GetAllLanguages();

        // Create new language selection button for each language
        foreach (string LanguageName in languageList)
        {
            var tmpButton = Instantiate(prefab_LanguageSelectButton, LanguageButtonPanel);
            tmpButton.name = "LanguageSelect_" + LanguageName;
            // The prefab must have a child named "Text" with a Text component.
            var tmpText = tmpButton.transform.Find("Text").GetComponent<Text>();
            tmpText.text = LanguageName;

            // Subscribe to language selection button
            var tmpInteractableButton = tmpButton.GetComponent<Button>();
            // Each pass of foreach gets its own LanguageName variable, so every button's listener
            // passes its own language, not the last one in the list.
            tmpInteractableButton.onClick.AddListener(() => { ChangeLanguage(LanguageName); } );
        }

        // Open language selection window
        OpenWindow();
    }

    /// <summary>
    /// An unknown language changes and saves nothing, but the window still closes.
    /// </summary>
    private void ChangeLanguage(string LanguageName)
    {
        // find the language
        if (I2.Loc.LocalizationManager.HasLanguage(LanguageName))
        {
            // change to that language
            I2.Loc.LocalizationManager.CurrentLanguage = LanguageName;

            // save it in the player prefs
            PlayerPrefs.SetString(GameSettings.PlayerPrefs_UserLanguage, LanguageName);
        }

        // close the dialog
        CloseWindow();
    }
}
