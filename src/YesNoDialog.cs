/*
 * Shows and hides a confirmation panel by switching its CanvasGroup's alpha, interactivity and
 * raycast blocking, and passes the pressed button on to one registered GameObject. A caller
 * registers with AddListener and then calls ShowAlert with itself as sender. YesClick or NoClick
 * sends YesNoDialogPress to the registered listener equal to that sender, then hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public interface IYesNoDialogCallback
{
    void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton);
}

public class YesNoDialog : MonoBehaviour
{
    public enum YesNoDialogButtonEnum
    {
        YES,
        NO,
    }

    [HideInInspector]
    public Text message;

    public CanvasGroup canvasGroup;

    private GameObject sender;

    private IList<GameObject> targetGameObjects = new List<GameObject>();

    private void Awake()
    {
        // Starts hidden, so the panel is invisible and clicks pass through it until ShowAlert
        // runs.
        CloseAlert();
    }

    public void AddListener(GameObject listener)
    {
        targetGameObjects.Add(listener);
    }

    public void RemoveListener(GameObject listener)
    {
        targetGameObjects.Remove(listener);
    }

    public void CloseAlert()
    {
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public void ShowAlert(GameObject sender)
    {
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        this.sender = sender;
    }

    public void ShowAlert()
    {
        ShowAlert(null);
    }

    public void YesClick()
    {
        DoSendNotification(YesNoDialogButtonEnum.YES);
        CloseAlert();
    }

    public void NoClick()
    {
        DoSendNotification(YesNoDialogButtonEnum.NO);
        CloseAlert();
    }

    public void DoSendNotification(YesNoDialogButtonEnum yesNoButton)
    {
        foreach (GameObject listener in targetGameObjects)
        {
            // Only the listener matching the stored sender is told. The break means a listener
            // added twice is still notified once.
            if (listener.Equals(sender))
            {
                listener.SendMessage("YesNoDialogPress", yesNoButton);
                break;
            }
        }
    }
}
