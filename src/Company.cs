/*
 * Keeps one company's level, money, energy and item stock in memory and writes each change to that
 * company's database row through DatabaseController's manager, keyed by CompanyDatabaseID. Every
 * money change goes through SaveMoney, which logs the old and new balance with a reason before
 * writing. Adding items first checks the company's total stock against the shop capacity, then
 * updates the item's row or inserts a new one, and raises the new count through an event. The
 * events are static, so listeners hear every company and tell them apart by the ID passed.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's company: its level, money, energy and stock of miscellaneous items, each written
/// to the database when it changes.
/// </summary>
public class Company
{
    public int CompanyDatabaseID;
    public int Level;
    public double Money;
    public int Energy;

    #region  - - - EVENTS - - -
    public delegate void CompanyAction(int CompanyID);
    public static event CompanyAction OnCompanyDataLoaded;
    public void On_CompanyDataLoaded()
    {
        if (OnCompanyDataLoaded != null)
        {
            OnCompanyDataLoaded(CompanyDatabaseID);
        }
    }

    public delegate void ItemCountAction(int ItemID, int Count);
    public static event ItemCountAction OnMiscellaneousItemCountChange;
    public void On_MiscellaneousItemCountChange(int ItemID, int Count)
    {
        if (OnMiscellaneousItemCountChange != null)
        {
            OnMiscellaneousItemCountChange(ItemID, Count);
        }
    }
    #endregion

    /// <summary>
    /// False, and nothing taken, when the balance is short.
    /// </summary>
    public bool RemoveMoney(double Amount, string Reason)
    {
        // An Amount equal to Money passes and leaves a balance of exactly zero.
        if (Money < Amount)
        {
            return false;
        }
        SaveMoney(Money - Amount, Reason);
        return true;
    }

    public void AddMoney(double Amount, string Reason)
    {
        SaveMoney(Money + Amount, Reason);
    }

    private void SaveMoney(double NewMoney, string Reason)
    {
        Debug.Log("Money " + Money.ToString("N2") + " -> " + NewMoney.ToString("N2") + " (" + Reason + ")");
        Money = NewMoney;
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE Company SET Money=? WHERE CID=?", Money, CompanyDatabaseID);
    }

    /// <summary>
    /// Energy stops at GameSettings.MaxEnergy unless IgnoreMaximum is set.
    /// </summary>
    public void AddEnergy(int Amount, bool IgnoreMaximum)
    {
        Energy += Amount;
        if (!IgnoreMaximum)
        {
            // Only an upper cap is applied: with IgnoreMaximum set, 95 plus 20 stores 115.
            Energy = Math.Min(Energy, GameSettings.MaxEnergy);
        }
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE Company SET Energy=? WHERE CID=?", Energy, CompanyDatabaseID);
    }

    /// <summary>
    /// Adds Count to the company's stock of the item. Returns false and stores nothing when the stock
    /// would pass GameSettings.MiscellaneousItemShopCapacity, unless IgnoreCapacity is set.
    /// </summary>
    public bool InsertMiscellaneousItem(int ItemID, int Count, bool IgnoreCapacity)
    {
        // IFNULL turns the sum into 0 for a company with no item rows, so the query still returns
        // one row and the parse below gets a number.
        SimpleSQL.SimpleDataTable Stock = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT IFNULL(SUM(ItemCount), 0) as Total FROM MiscellaneousItems WHERE CID=?", CompanyDatabaseID);
        // The check uses a strict greater-than: with 95 in stock, a Count of 5 reaches exactly 100
        // and passes, while 6 gives 101 and is refused.
        if (!IgnoreCapacity && int.Parse(Stock.rows[0]["Total"].ToString()) + Count > GameSettings.MiscellaneousItemShopCapacity)
        {
            return false;
        }

        SimpleSQL.SimpleDataTable Row = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT ID, ItemCount FROM MiscellaneousItems WHERE CID=? and ItemID=?", CompanyDatabaseID, ItemID);
        int NewCount = Count;
        int Result;
        if (Row.rows.Count > 0)
        {
            // Adds to the existing count, so 3 held plus a Count of 2 stores 5.
            NewCount += int.Parse(Row.rows[0]["ItemCount"].ToString());
            Result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE MiscellaneousItems SET ItemCount=? WHERE ID=?", NewCount, Row.rows[0]["ID"]);
        }
        else
        {
            Result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO MiscellaneousItems (CID, ItemID, ItemCount) VALUES (?, ?, ?)", CompanyDatabaseID, ItemID, NewCount);
        }

        // Execute returns -1 when the statement fails, so no event is raised for a count that was
        // not stored.
        if (Result == -1)
        {
            return false;
        }
        // The event carries the item's new total, not the amount just added.
        On_MiscellaneousItemCountChange(ItemID, NewCount);
        return true;
    }
}
