using System.Reflection;
using DarkTonic.MasterAudio;
using I2.Loc;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the game keep static state, as Unity does: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds what a test's scene holds: a started game on a fresh database, and UI objects.
/// </summary>
public static class Scene
{
    public static SimpleSQLManager Db => DatabaseController.Instance.dbManager;
    public static Company Company => GameController.Instance.SelectedCompany;

    /// <summary>A new scene: a fresh database and saved settings, the game controllers started.</summary>
    public static GameController Start(Action beforeStart = null)
    {
        Engine.Reset();
        foreach (FieldInfo f in typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                     .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                     .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
        {
            f.SetValue(null, null);
        }
        MasterAudio.PlayedSounds.Clear();
        LocalizationManager.CurrentLanguage = "English";
        string folder = Directory.CreateTempSubdirectory("workshop-test").FullName;
        PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
        Build<DatabaseController>("DatabaseController", null, d => d.DatabaseFilePath = Path.Combine(folder, "Game.db"));
        GameController game = Build<GameController>("GameController", null, g => g.staticData = Data());
        beforeStart?.Invoke();
        Engine.Step(0.02f);
        return game;
    }

    /// <summary>Adds the component on a new object, sets its fields while inactive, then activates it (Awake).</summary>
    public static T Build<T>(string name, Transform parent, Action<T> setFields = null) where T : Component
    {
        GameObject go = Object(name, parent);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setFields?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    public static GameObject Object(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    public static T Ui<T>(string name, Transform parent = null) where T : Component => Object(name, parent).AddComponent<T>();

    public static T Ui<T>(Component parent, string name) where T : Component => Ui<T>(name, parent.transform);

    public static Button Button(string name, Transform parent = null) => Ui<Button>(name, parent);

    public static Text Text(Button button) => Ui<Text>("Text", button.transform);

    public static RectTransform Rect(GameObject go) => go.GetComponent<RectTransform>();

    public static void Frames(int count, float deltaTime = 0.1f)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }

    /// <summary>Destroys the window, ends the frame and raises its event again: a destroyed window stays closed.</summary>
    public static void DestroyedStaysClosed(WindowController window, Action raise)
    {
        UnityEngine.Object.Destroy(window.gameObject);
        Frames(1);
        raise();
        Assert.False(window.Container.activeSelf);
    }

    public static string Text(Transform root, string path) => root.Find(path).GetComponent<Text>().text;

    /// <summary>The column "v" of the first row, as text; null when there is no row.</summary>
    public static string Value(string sql, params object[] args) => Db.QueryGeneric(sql, args).rows.FirstOrDefault()?["v"]?.ToString();

    /// <summary>A small static data set, filled as the inspector would.</summary>
    public static StaticData Data()
    {
        StaticData data = new StaticData();
        string[] names = { "Scrap Metal", "Rubber", "Glass", "Copper Wire", "Stolen Watch", "Counterfeit Cash" };
        for (int id = 1; id <= names.Length; id++)
        {
            data.StaticMiscellaneousItemList.Add(new StaticMiscellaneousItem
            {
                ItemID = id, ItemName = names[id - 1], ItemImage = new Sprite { name = "Item_" + id },
                IllegalItem = id >= 5, SellPrice_Min = 100, SellPrice_Max = 200, NeededEnergyToRepair = id,
            });
        }
        StaticVehicle car = new StaticVehicle { VehicleTypeID = 3, VehicleName = "Sedan" };
        car.VehicleParts.Add(new StaticVehiclePart { VehiclePartTypeID = 2, VehiclePartName = "Door", DetachSeconds = 90 });
        car.VehicleParts.Add(new StaticVehiclePart { VehiclePartTypeID = 7, VehiclePartName = "Body", DetachSeconds = 30 });
        data.StaticVehicleList.Add(car);
        return data;
    }
}
