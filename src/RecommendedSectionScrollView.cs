/*
 * On each size change, scales every current child of the content uniformly by height/430, clamped
 * to between 1 and 1.5. For example, a height of 516 gives 1.2.
 */
using UnityEngine;

public class RecommendedSectionScrollView : MonoBehaviour
{
    [SerializeField] private RectTransform _content;
    private const float MAX_SCALE_SCROLL_ELEMENTS = 1.5f;
    void OnRectTransformDimensionsChange()
    {
        var height = transform.GetComponent<RectTransform>().rect.height;
        var scale = height / 430f;
        if (scale > MAX_SCALE_SCROLL_ELEMENTS)
        {
            scale = MAX_SCALE_SCROLL_ELEMENTS;
        }
        else if (scale < 1)
        {
            scale = 1;
        }

        var scaledChangeVector = new Vector3(scale, scale, 1);
       
        // Children added later keep their own scale until the next size change.
        for (int i = 0; i < _content.childCount; i++)
        {
            _content.GetChild(i).localScale = scaledChangeVector;
        }
    }

}
