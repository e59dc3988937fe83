/*
 * Shows a clickable modal background only while one of its child dialogs is active, and closes
 * every active dialog when the background is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModalBgUI : MonoBehaviour
{
    /// <summary>
    /// On click, current Child panel will be closed.
    /// </summary>
    /// <remarks>
    /// Add panel to child, otherwise click background wouldn't be activated.
    /// </remarks>
    public UnityEngine.UI.Button modalBG;

    /// <summary>
    /// Filled once in Start from the button's direct children, so dialogs added later are not
    /// tracked.
    /// </summary>
    private List<GameObject> modalDialogs;

    void Start()
    {
        modalDialogs = new List<GameObject>();

        foreach (Transform child in modalBG.gameObject.transform)
        {
            modalDialogs.Add(child.gameObject);
        }

        modalBG.onClick.AddListener(OnClicked);
    }

    private void OnClicked()
    {
        if (IsChildPanelActive())
        {
            CloseActiveChildPanels();
        }
    }

    void Update()
    {
        bool isActive = IsChildPanelActive();
        // The background hides itself each frame once no dialog is open.
        modalBG.gameObject.SetActive(isActive);
    }

    public bool IsChildPanelActive()
    {
        foreach (var panel in modalDialogs)
        {
            if (panel.activeSelf) return true;
        }

        return false;
    }

    public void CloseActiveChildPanels()
    {
        foreach (var panel in modalDialogs)
        {
            if (panel.activeSelf)
                panel.SetActive(false);
        }
    }
}
