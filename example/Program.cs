// Plays the engine's part for one short run: builds what the scene holds, starts it, opens the
// institute, learns a diagnostic tool and steps frames until it is learned, printing the window.
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;

// A fresh temporary folder per run means no Game.db exists yet, so DatabaseController builds a new
// one from Database.sql.
string folder = Directory.CreateTempSubdirectory("workshop-example").FullName;
PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");

GameObject scene = new GameObject("Scene");
// The scene stays inactive while components are added, so DatabaseController's Awake sees the temp
// path and GameController sees the tools.
scene.SetActive(false);
scene.AddComponent<DatabaseController>().DatabaseFilePath = Path.Combine(folder, "Game.db");
GameController game = scene.AddComponent<GameController>();
InstituteScene.AddTools(game.staticData);
scene.AddComponent<SoundController>();
scene.AddComponent<AbsenceTimer>();
InstituteController institute = scene.AddComponent<InstituteController>();
scene.SetActive(true);
WC_InstituteWindowController window = InstituteScene.Build();
// The first frame runs the Start methods, which load the company and diamonds.
Engine.Step(0.02f);
Console.WriteLine("Database: " + DatabaseController.Instance.DatabaseFilePath);

institute.On_InstituteClicked();
Engine.Step(0.1f);
Show("Institute opened");

Transform reader = InstituteScene.Bar(window.SV_Container_DiagnosticTools, "OBD Reader");
Console.WriteLine("\n> Click " + Text(reader, "btn_StartLearningSkill/txt_UpgradeText") + " on OBD Reader");
reader.Find("btn_StartLearningSkill").GetComponent<Button>().onClick.Invoke();
// One-second steps until the running container hides; with the 90-second OBD Reader this prints at
// 0, 30 and 60 s.
int second = 0;
while (window.SkillRunningUpdateContainer.activeSelf)
{
    if (second % 30 == 0) Show("After " + second + " s");
    Engine.Step(1f);
    second++;
}
Engine.Step(0.1f);
Show("After " + second + " s");

SimpleDataTable owned = DatabaseController.Instance.dbManager.QueryGeneric("SELECT ID, CID, DiagnosticID FROM DiagnosticScanner");
foreach (SimpleDataRow row in owned.rows)
{
    Console.WriteLine("DiagnosticScanner row: ID=" + row["ID"] + " CID=" + row["CID"] + " DiagnosticID=" + row["DiagnosticID"]);
}
Engine.Quit();

void Show(string title)
{
    Console.WriteLine("\n== " + title + " | money $ " + game.SelectedCompany.Money.ToString("N2") + ", diamonds " + game.Diamonds);
    if (window.SkillRunningUpdateContainer.activeSelf)
    {
        Console.WriteLine("  Learning " + window.txt_UpdateName.text + ": " + window.txt_SkillUpdateTimer.text + " left");
        return;
    }
    foreach (InstituteSubPageMenu page in window.SubPageData)
    {
        Transform list = page.SubPage.transform.GetChild(0);
        // Substring(5) drops the "Menu_" prefix, leaving the page name, such as "Engine".
        if (list.childCount > 0) Console.WriteLine("  [" + page.SubPageMenuItem.name.Substring(5) + "]");
        foreach (Transform bar in list)
        {
            Button learn = bar.Find("btn_StartLearningSkill").GetComponent<Button>();
            // Checked in order: SkillCompleted active means done, a hidden learn button means a
            // prerequisite is missing, otherwise cost, icon, duration and label are shown.
            string state = bar.Find("SkillCompleted").gameObject.activeSelf ? "done"
                : !learn.gameObject.activeSelf ? "needs another first"
                : Text(bar, "CostBackground/txt_SkillCostValue") + " " + bar.Find("CostBackground/img_SkillCost").GetComponent<Image>().sprite?.name
                  + ", " + Text(bar, "CostBackground/txt_SkillDuartionValue") + ", [" + Text(bar, "btn_StartLearningSkill/txt_UpgradeText") + "]" + (learn.interactable ? "" : " locked");
            Console.WriteLine("    " + Text(bar, "txt_SkillName") + ": " + state);
        }
    }
}

// Throws if path is not found under bar or has no Text.
static string Text(Transform bar, string path) => bar.Find(path).GetComponent<Text>().text;
