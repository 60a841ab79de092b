/*
 * Slides a banner onto the screen and off it again: a background piece moves in from the left
 * while a message piece moves in from the right. Init fits the layout to the UI camera once and
 * records its width, which sets every start and end position. ShowMessage and HideMessage first
 * kill any running sequence tagged with this game object, so either one can interrupt the other.
 */
using DG.Tweening;
using UnityEngine;

public class SlidingMessage : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public Transform backgroundTransform;
    public Transform messageTransform;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh messageText;
    public SpriteButton closeButton;

    private bool  isInit;
    public  float tweenDuration = 0.5f;

    /// <summary>
    /// Used until Init replaces it with the fitted layout width.
    /// </summary>
    private float layoutWidth = 1080f;

    private void Start()
    {
        Init();

        closeButton.OnClick += HideMessage;
    }

    public void Init()
    {
        if (isInit)
            return;
        
        var uiManager = UIManager.Instance;
        
        uiLayout.FitToCamera(uiManager.uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
        layoutWidth = uiLayout.GetBoundsWidth();

        isInit = true;
    }

    public void SetMessage(string message, tk2dSpriteData iconSpriteData)
    {
        messageText.SetText(message, true);
        iconSprite.SetSprite(iconSpriteData);
    }

    public void ShowMessage(float autoHideDuration = -1f)
    {
        Init();
        
        DOTween.Kill(gameObject);

        closeButton.gameObject.SetActive(true);

        // With a width of 1080, the background starts at -648 and ends at 540, and the message
        // starts at 1188 and ends at 0.
        backgroundTransform.SetLocalPositionX(-layoutWidth * 0.6f);
        messageTransform.SetLocalPositionX(layoutWidth * 1.1f);
        
        var sequence = DOTween.Sequence();

        sequence.AppendCallback(() =>
        {
            gameObject.SetActive(true);
        });
        
        sequence.Append(backgroundTransform
            .DOLocalMoveX(layoutWidth * 0.5f, tweenDuration)
            .SetEase(Ease.InQuart));

        sequence.Join(messageTransform
            .DOLocalMoveX(0, tweenDuration)
            .SetEase(Ease.InQuart));

        sequence.SetId(gameObject);

        // A zero or negative duration leaves the message up until HideMessage is called.
        if (autoHideDuration > 0)
        {
            sequence
                .AppendInterval(autoHideDuration)
                .AppendCallback(HideMessage);
        }
        else
        {
            closeButton.gameObject.SetActive(false);
        }
    }

    public void HideMessage()
    {
        DOTween.Kill(gameObject);

        // Moves both pieces back to their off-screen start positions, then deactivates the object.
        DOTween.Sequence().SetId(gameObject)
            .Append(backgroundTransform
                .DOLocalMoveX(-layoutWidth * 0.6f, tweenDuration)
                .SetEase(Ease.OutQuart))
            .Join(messageTransform
                .DOLocalMoveX(layoutWidth * 1.1f, tweenDuration)
                .SetEase(Ease.OutQuart))
            .OnComplete(() => { gameObject.SetActive(false); });
    }

    private void OnDisable()
    {
        // Stops pending tweens and callbacks, such as a scheduled hide, when the object is
        // disabled.
        DOTween.Kill(gameObject);
    }
}
