/*
 * Stores one row's note text and base64 photo, which TakeNote and TakePhoto fill through
 * callbacks. While the note editor is shown, the shared canvas group and scroll view are locked.
 * Saving or removing the note unlocks them, so NoteCallbackShow must be followed by one of those
 * calls. The removal callbacks set the stored value to null.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetNotePhoto : MonoBehaviour,INoteCallback, IPhotoCallback
{
    public string imageBase64;
    public string note;
    public string docName;
    public bool mandatory;
    public bool hasCounterpart;
	public GameObject resultRow;
    public CanvasGroup canvasGroup;
    public ScrollRect scrollRect;
	public RectTransform parentTransform;
    public YesNoDialog yesnoDialog;

    // Use this for initialization
    void Start()
    {

    }

    public void NoteCallbackShow(TakeNote takeNote)
    {
        canvasGroup.interactable = false;
        scrollRect.enabled = false;

    }

    public void NoteCallback(TakeNote takeNote)
    {
        canvasGroup.interactable = true;
        scrollRect.enabled = true;
        note = takeNote.Note;
    }

    public void NoteCallbackRemoved(TakeNote takeNote)
    {
        canvasGroup.interactable = true;
        scrollRect.enabled = true;
        note = null;
    }

    public void PhotoCallback(TakePhoto takePhoto)
    {
        imageBase64 = takePhoto.ImageBase64;
    }

    public void PhotoCallbackRemoved(TakePhoto takePhoto)
    {
        imageBase64 = null;
    }
}
