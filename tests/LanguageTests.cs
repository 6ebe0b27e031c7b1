/*
 * Tests the language window: opening it twice still shows one button per language, a button click
 * sets and saves the language and closes the window, and an unknown language name only closes the
 * window.
 */
using System.Reflection;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void TwoOpeningsListEachLanguageOnceAClickSetsSavesAndClosesAnUnknownNameOnlyCloses()
    {
        Scene.Start();
        Button prefab = Scene.Button("prefab_LanguageSelectButton");
        // The prefab gets a child named "Text", which is where the button labels are read from.
        Scene.Text(prefab);
        WC_LanguageSelectWindow window = Scene.Build<WC_LanguageSelectWindow>("LanguageSelectWindow", null, w =>
        {
            w.Container = Scene.Object("Container", w.transform);
            w.Container.SetActive(false);
            w.LanguageButtonPanel = Scene.Rect(Scene.Object("LanguageButtonPanel", w.Container.transform));
            w.prefab_LanguageSelectButton = prefab.gameObject;
        });

        window.OpenLanguageSelectWindow();
        // A second open must not add a second set of buttons.
        window.OpenLanguageSelectWindow();
        Engine.Step(0.02f);
        Assert.True(window.Container.activeSelf);
        Assert.Equal(new[] { "English", "German" }, window.LanguageButtonPanel.Cast<Transform>().Select(b => Scene.Text(b, "Text")));

        window.LanguageButtonPanel.Find("LanguageSelect_German").GetComponent<Button>().onClick.Invoke();
        Assert.False(window.Container.activeSelf);
        window.OpenWindow();
        // The private ChangeLanguage is called through reflection with a name the window has no
        // entry for. The language and the saved preference stay German.
        typeof(WC_LanguageSelectWindow).GetMethod("ChangeLanguage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { "Klingon" });

        Assert.Equal("German", LocalizationManager.CurrentLanguage);
        Assert.Equal("German", PlayerPrefs.GetString(GameSettings.PlayerPrefs_UserLanguage));
        Assert.False(window.Container.activeSelf);
    }
}
