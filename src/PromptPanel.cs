/*
 * A simple panel whose only behavior is a close button that plays the click sound and hides the
 * panel.
 */
using UnityEngine.UI;
using UnityEngine;

public class PromptPanel : BasePanel
{
    public Button btnClose;

    public override void Init()
    {
        btnClose.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<PromptPanel>();
        });        
    }
}
