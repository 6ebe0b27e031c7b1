using UnityEngine;

/// <summary>
/// Base of the game's windows: Container holds what the window shows, and opening or closing the
/// window shows or hides it.
/// </summary>
public class WindowController : MonoBehaviour
{
    public GameObject Container;

    /// <summary>
    /// False when the window's lists have to be built again before they are shown.
    /// </summary>
    public bool DataUptodate;

    public virtual void Awake()
    {
        DataUptodate = false;
    }

    public virtual void OpenWindow()
    {
        Container.SetActive(true);
    }

    public virtual void CloseWindow()
    {
        Container.SetActive(false);
    }
}
