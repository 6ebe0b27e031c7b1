using System;
using System.Collections.Generic;

/// <summary>
/// Fixed numbers, names and price rules of the game.
/// </summary>
public static class GameSettings
{
    public static string ResourcesFolder_VehicleParts = "VehicleParts/";
    public static string ResourcesFolder_Vehicles = "Vehicles/";

    public static string PlayerPrefs_UserLanguage = "UserLanguage";
    public static string PlayerPrefs_LastExitTime = "LastExitTime";

    /// <summary>
    /// One entry a company level, as zone weights of the found-item indicator game; the green zone
    /// narrows as the level rises.
    /// </summary>
    public static List<IndicatorGameLevel> IndicatorGameLevels = new List<IndicatorGameLevel>
    {
        new IndicatorGameLevel { Color_Left_Red = 1, Color_Left_Yellow = 2, Color_Center_Green = 6, Color_Right_Yellow = 2, Color_Right_Red = 1 },
        new IndicatorGameLevel { Color_Left_Red = 1, Color_Left_Yellow = 2, Color_Center_Green = 4, Color_Right_Yellow = 2, Color_Right_Red = 1 },
        new IndicatorGameLevel { Color_Left_Red = 1, Color_Left_Yellow = 2, Color_Center_Green = 2, Color_Right_Yellow = 2, Color_Right_Red = 1 },
    };

    public static int SpeedUpValue_DiamondCost = 5;
    public static float SpeedUpValue_ReducePercent = 0.25f;

    /// <summary>
    /// The most miscellaneous items a company can keep in stock.
    /// </summary>
    public static int MiscellaneousItemShopCapacity = 100;

    public static int MaxEnergy = 100;

    /// <summary>
    /// One diamond for every started minute left.
    /// </summary>
    public static int getVehiclePartDetachSpeedUpDiamondCost(int seconds)
    {
        return seconds <= 0 ? 0 : (seconds + 59) / 60;
    }

    /// <summary>
    /// Reads as hours, minutes and seconds, for example 3725 gives "01:02:05".
    /// </summary>
    public static string getFormattedSeconds(int seconds)
    {
        seconds = Math.Max(0, seconds);
        return (seconds / 3600).ToString("00") + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// The price of a showroom with retailSpace places in all.
    /// </summary>
    public static double GetShowroomUpgradePrice(int retailSpace)
    {
        return retailSpace * 1000.0;
    }
}
