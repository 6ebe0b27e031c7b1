using System;
using System.IO;
using SimpleSQL;
using UnityEngine;

/// <summary>
/// Opens the game database in Awake; a new database file is made from Database.sql, the schema and
/// the starting rows of a new game.
/// </summary>
public class DatabaseController : JaldeRexSingleton<DatabaseController>
{
    public string DatabaseFilePath = Path.Combine(AppContext.BaseDirectory, "Game.db");

    public SimpleSQLManager dbManager;

    private void Awake()
    {
        bool NewGame = !File.Exists(DatabaseFilePath);
        dbManager = new SimpleSQLManager(DatabaseFilePath);
        if (NewGame)
        {
            dbManager.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database.sql")));
        }
    }
}
