using System;

/// <summary>
/// What a craftable item is made of; no part of the game here reads it yet.
/// </summary>
[Serializable]
public class CraftingRecipe
{
}
