using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page of the institute window with the menu entry that opens it.
/// </summary>
[Serializable]
public class InstituteSubPageMenu
{
    public int PageIndex;

    public GameObject SubPageMenuItem;

    public GameObject SubPage;

    public Text txt_SubPageMenuItemName;
}
