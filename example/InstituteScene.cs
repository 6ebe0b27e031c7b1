/*
 * Builds, in code, the institute window hierarchy that the controller's fields point at, and seeds
 * the static data with three diagnostic tools and two skills. AddTools must fill the StaticData
 * before the game reads it. Build makes every object by name through the Child and Add helpers, so
 * names double as the paths other code looks up with Find. It also wires the controller's fields
 * while its root is inactive, then activates it. Bar later locates a single skill bar in one of
 * the page lists by its displayed name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the institute window as its prefab and scene hold it, and the tools and skills it teaches,
/// filled as the inspector would. The example and the institute tests both use it.
/// </summary>
public static class InstituteScene
{
    /// <summary>
    /// Order matters: page i gets list i, and lists[0..6] are assigned to the SV_Container fields
    /// in exactly this order.
    /// </summary>
    public static readonly string[] Pages = { "DiagnosticTools", "Engine", "Battery", "Rims", "Brakes", "Windows", "Body" };

    /// <summary>
    /// Prerequisites point at skill IDs: Engine Analyser needs skill 1 at level 1, and Battery
    /// Repair needs skill 1 at level 2.
    /// </summary>
    public static void AddTools(StaticData data)
    {
        data.StaticDiagnosticScannerList.Add(new StaticDiagnosticScanner { DiagnosticScannerID = 1, DiagnosticScannerName = "OBD Reader", Learn_Cost_Money = 1500, Learn_Duration = 90 });
        // Only a diamond cost is set here, so Learn_Cost_Money keeps its default.
        data.StaticDiagnosticScannerList.Add(new StaticDiagnosticScanner { DiagnosticScannerID = 2, DiagnosticScannerName = "Battery Tester", Learn_Cost_Diamond = 4, Learn_Duration = 30 });
        data.StaticDiagnosticScannerList.Add(new StaticDiagnosticScanner
        {
            DiagnosticScannerID = 3, DiagnosticScannerName = "Engine Analyser", Learn_Cost_Money = 4000, Learn_Duration = 600,
            NeededSkillList = { new NeededSkill { NeededSkillID = 1, NeededSkillLevel = 1 } },
        });
        // Level 2 carries a Diamond cost of 3 and no Money, so per SkillLevelData that level is
        // paid in diamonds.
        data.StaticSkillList.Add(new StaticSkill
        {
            SkillID = 1, SkillCategoryID = 1, SkillName = "Engine Repair",
            skillLevelDataList =
            {
                new SkillLevelData { Level = 1, Money = 500, Duration = 120 },
                new SkillLevelData { Level = 2, Diamond = 3, Duration = 300 },
                new SkillLevelData { Level = 3, Money = 3000, Duration = 900 },
            },
        });
        data.StaticSkillList.Add(new StaticSkill
        {
            SkillID = 2, SkillCategoryID = 2, SkillName = "Battery Repair",
            skillLevelDataList = { new SkillLevelData { Level = 1, Money = 800, Duration = 60 } },
            NeededSkillList = { new NeededSkill { NeededSkillID = 1, NeededSkillLevel = 2 } },
        });
    }

    public static WC_InstituteWindowController Build()
    {
        // The bar stays unparented as a template; its child names are the paths Bar and the
        // example's Show pass to Find, such as "CostBackground/txt_SkillCostValue", so renaming
        // one breaks those lookups.
        GameObject bar = new GameObject("prefab_RepairingSkillBar");
        Transform cost = Child("CostBackground", bar.transform).transform;
        Add<Image>("img_SkillCost", cost);
        Add<Text>("txt_SkillDuartionValue", cost);
        Add<Text>("txt_SkillCostValue", cost);
        Add<Text>("txt_SkillName", bar.transform);
        Add<Text>("txt_SkillLevel", bar.transform);
        // A plain object with no component; only its active state is read, as the "done" marker.
        Child("SkillCompleted", bar.transform);
        Add<Image>("img_Skill", bar.transform);
        // The label Text is nested under the button, giving the path
        // "btn_StartLearningSkill/txt_UpgradeText".
        Add<Text>("txt_UpgradeText", Add<Button>("btn_StartLearningSkill", bar.transform).transform);

        GameObject root = new GameObject("WC_InstituteWindow");
        // Kept inactive so the controller added next does not run Awake until every field below is
        // set.
        root.SetActive(false);
        WC_InstituteWindowController window = root.AddComponent<WC_InstituteWindowController>();
        window.prefab_RepairingSkillBar = bar;
        window.Container = Child("Container", root.transform);
        window.Container.SetActive(false);
        window.IntituteSubPageMenu = Child("IntituteSubPageMenu", window.Container.transform);
        window.IntituteSubPages = Child("IntituteSubPages", window.Container.transform);
        Transform[] lists = new Transform[Pages.Length];
        // Each page's list container is its first child, which the example's Show relies on
        // through GetChild(0).
        for (int i = 0; i < Pages.Length; i++)
        {
            Button menuItem = Add<Button>("Menu_" + Pages[i], window.IntituteSubPageMenu.transform);
            GameObject page = Child("Page_" + Pages[i], window.IntituteSubPages.transform);
            lists[i] = Child("SV_Container_" + Pages[i], page.transform).transform;
            // The menu label is a child named "Text" under the menu button.
            window.SubPageData.Add(new InstituteSubPageMenu { PageIndex = i, SubPageMenuItem = menuItem.gameObject, SubPage = page, txt_SubPageMenuItemName = Add<Text>("Text", menuItem.transform) });
        }
        window.SV_Container_DiagnosticTools = lists[0];
        window.SV_Container_Engine = lists[1];
        window.SV_Container_Battery = lists[2];
        window.SV_Container_Rims = lists[3];
        window.SV_Container_Brakes = lists[4];
        window.SV_Container_Windows = lists[5];
        window.SV_Container_Body = lists[6];

        window.SkillRunningUpdateContainer = Child("SkillRunningUpdateContainer", window.Container.transform);
        Transform running = window.SkillRunningUpdateContainer.transform;
        window.SkillRunningSpeedUpPanel = Child("SkillRunningSpeedUpPanel", running);
        Transform speedUp = window.SkillRunningSpeedUpPanel.transform;
        window.btn_ReduceSkillTime = Add<Button>("btn_ReduceSkillTime", speedUp);
        window.txt_SpeedUpValue = Add<Text>("txt_SpeedUpValue", speedUp);
        window.txt_ReduceValue = Add<Text>("txt_ReduceValue", speedUp);
        window.txt_SpeedUpTimer = Add<Text>("txt_SpeedUpTimer", speedUp);
        window.txt_SkillUpdateTimer = Add<Text>("txt_SkillUpdateTimer", running);
        window.txt_UpdateName = Add<Text>("txt_UpdateName", running);
        window.img_SkillImage = Add<Image>("img_SkillImage", running);
        // Bare sprites; only their names matter, and the example prints them as the cost icon.
        window.IconMoney = new Sprite { name = "IconMoney" };
        window.IconDiamond = new Sprite { name = "IconDiamond" };
        // Activating the root now runs the controller's Awake and OnEnable with all fields already
        // wired.
        root.SetActive(true);
        return window;
    }

    /// <summary>The skill bar in a list whose name text reads skillName.</summary>
    public static Transform Bar(Transform list, string skillName)
    {
        // Only direct children are scanned, and each must have a txt_SkillName child carrying a
        // Text.
        foreach (Transform bar in list)
        {
            if (bar.Find("txt_SkillName").GetComponent<Text>().text == skillName) return bar;
        }
        // Null when no bar's name matches, including for an empty list.
        return null;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Creates the named child under parent and returns the component added to it.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component => Child(name, parent).AddComponent<T>();
}
