/*
 * Moves this object's Image along x so it follows the fill edge of a horizontally filled source
 * image. It runs in edit mode too and updates in every LateUpdate, after other updates have
 * changed fillAmount.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIFillerEdgeMover : MonoBehaviour
{
    [SerializeField]
    private Image fillerSource;
    [SerializeField]
    private float targetOffset;

    private Image targetImage;

    void Awake()
    {
        targetImage = GetComponent<Image>();
    }

    void LateUpdate()
    {
        UpdatePosition();        
    }

    private void UpdatePosition()
    {
        if (targetImage != null && fillerSource != null)
        {
            // For other image types or fill methods, the target stays where it is.
            if (fillerSource.type == Image.Type.Filled && fillerSource.fillMethod == Image.FillMethod.Horizontal)
            {
                // The fill edge is the source rect's xMin plus its width times fillAmount: an xMin
                // of -100, a width of 200 and a fill of 0.25 give -50.
                float xPos = fillerSource.rectTransform.rect.xMin + fillerSource.rectTransform.rect.width * fillerSource.fillAmount;
                // Subtracting half the target's width shifts it left by half its size, so with a
                // centered pivot its right side sits on the edge, moved by targetOffset.
                float targetXPos = -targetImage.rectTransform.rect.width / 2f + targetOffset;

                Vector2 pos = targetImage.rectTransform.anchoredPosition;
                pos.x = xPos + targetXPos;
                targetImage.rectTransform.anchoredPosition = pos;
            }
        }
    }
}
