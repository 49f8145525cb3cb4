/*
 * Shows and hides the home, game-over and link panels, and sets the level, revive, ad-removal and
 * sound controls, as GameController asks. Start reads GameController.Instance, which
 * GameController's Awake has already set. The link panel follows the home and game-over panels in
 * and out.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    public Text currentLevelText;

    public Text gameOverText;

    public Button nextLevelButton;
    public Button restartLevelButton;
    public Button reviveButton;
    public Button adRemoveButton;

    public Transform homePanel;
    public Transform gameOverPanel;
    public Transform linkPanel;

    public Toggle sfxToggle;
    
    void Start()
    {
        // The toggle shows the muted state: it is on when Sfx is false.
        sfxToggle.isOn = !GameController.Instance.Sfx;

        if (GameController.Instance.IsAdRemovedPaid)
        {
            HideAdRemoveButton();
        }
        else
        {
            ShowAdRemoveButton();
        }
    }

    public void UpdateCurrentLevelText(int level)
    {
        currentLevelText.text = "Level: " + level;
    }

    public void ShowAdRemoveButton()
    {
        adRemoveButton.gameObject.SetActive(true);
    }

    public void HideAdRemoveButton()
    {
        adRemoveButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Grey marks that no rewarded video is ready, and the button stays clickable either way. The
    /// button's children must be named Icon and Text.
    /// </summary>
    public void UpdateReviveButtonColor(bool isEnabled)
    {
        Color color;

        if (isEnabled)
        {
            color = Color.white;
        }
        else // darken
        {
            color = new Color(0.7f, 0.7f, 0.7f, 1f);
        }

        GameObject revive = reviveButton.transform.Find("Icon").gameObject;
        revive.GetComponent<Image>().color = color;

        revive = reviveButton.transform.Find("Text").gameObject;
        revive.GetComponent<Text>().color = color;

    }
    public void ShowReviveButton()
    {
        reviveButton.gameObject.SetActive(true);
    }

    public void HideReviveButton()
    {
        reviveButton.gameObject.SetActive(false);
    }

    public void ShowHomePanel()
    {
        homePanel.gameObject.SetActive(true);

        ShowLinkPanel();
    }

    public void HideHomePanel()
    {
        homePanel.gameObject.SetActive(false);

        HideLinkPanel();
    }

    public void ShowGameOverPanel(bool win)
    {
        if (win)
        {
            gameOverText.text = "Cleared!";
            nextLevelButton.gameObject.SetActive(true);
            restartLevelButton.gameObject.SetActive(false);
            reviveButton.gameObject.SetActive(false);
        }
        else
        {
            gameOverText.text = "Failed!";
            nextLevelButton.gameObject.SetActive(false); 
            restartLevelButton.gameObject.SetActive(true); 
            // Turned on for every loss; GameController hides it afterwards once the revive has
            // been used.
            reviveButton.gameObject.SetActive(true);
        }

        ShowLinkPanel();
        gameOverPanel.gameObject.SetActive(true);
    }

    public void HideGameOverPanel()
    {
        HideLinkPanel();
        gameOverPanel.gameObject.SetActive(false);
    }

    private void ShowLinkPanel()
    {
        linkPanel.gameObject.SetActive(true);
    }

    private void HideLinkPanel()
    {
        linkPanel.gameObject.SetActive(false);
    }
}
