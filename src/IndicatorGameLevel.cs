using System;

/// <summary>
/// Zone weights of the found-item indicator game, left to right.
/// </summary>
[Serializable]
public class IndicatorGameLevel
{
    public float Color_Left_Red;

    public float Color_Left_Yellow;

    public float Color_Center_Green;

    public float Color_Right_Yellow;

    public float Color_Right_Red;
}
