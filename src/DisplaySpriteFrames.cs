/*
 * Swaps the sprite on this object's SpriteRenderer and UI Image, whichever exist, to the entry of
 * displaySpriteList picked by displayIndex. Each frame, also in edit mode, Update compares
 * displayIndex with the last applied m_currentDisplayIndex and passes any change to
 * changeDisplayWithIndex.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 根据设定的顺序数组，选择渲染此GameObject上渲染组件使用的Texture。
/// 渲染组件类型：SpriteRenderer、UnityEngine.UI.Image
/// 此处的名字数组设置，不影响原Texture名字
/// </summary>
[ExecuteInEditMode]
public class DisplaySpriteFrames : MonoBehaviour {

    /// <summary>
    /// 按顺序设置的帧图片
    /// </summary>
    public Sprite[] displaySpriteList;
    /// <summary>
    /// 当前使用的帧顺序
    /// </summary>
    private int m_currentDisplayIndex;
    /// <summary>
    /// 可设置的顺序索引值
    /// </summary>
    public int displayIndex;
    /// <summary>
    /// 被使用的SpriteRender
    /// </summary>
    private SpriteRenderer displayRender;
    /// <summary>
    /// 被使用的UnityEngine.UI.Image
    /// </summary>
    private Image displayImage;

    void Start () {
        displayRender = GetComponent<SpriteRenderer>();
        displayImage = GetComponent<Image>();
        // Always starts on frame 0; a different inspector index is then applied by the next
        // Update.
        changeDisplayWithIndex(0);
    }

    public void RefreshDisplay()
    {
        changeDisplayWithIndex(displayIndex);
    }

    void Update () {

        // 监听索引值改变
        if (m_currentDisplayIndex != displayIndex)
        {
            // Recorded before the change is applied, so a null or empty list is not retried every
            // frame.
            m_currentDisplayIndex = displayIndex;
            changeDisplayWithIndex(displayIndex);
        }

        if (displayRender == null)
        {
            displayRender = GetComponent<SpriteRenderer>();
        }
        if (displayImage == null) {
            displayImage = GetComponent<Image>();
        }
	}

    private void changeDisplayWithIndex(int index)
    {
        if (displaySpriteList == null) {
            return;
        }

        if (displaySpriteList.Length == 0)
        {
            return;
        }

        // An out-of-range index clears both sprites and sets both indices to -1, so Update sees no
        // change and leaves the display cleared.
        if (index > displaySpriteList.Length - 1 || index < 0)
        {
            if (displayRender)
            {
                displayRender.sprite = null;
            }
            if (displayImage) {
                displayImage.sprite = null;
            }
            m_currentDisplayIndex = -1;
            displayIndex = -1;
            return;
        }
      
        // 替换渲染的SpriteRender上使用的图片
        if (displayRender)
        {
            displayRender.sprite = displaySpriteList[index];
        }

       
        // 替换渲染的UnityEngine.UI.Image上使用的图片
        if (displayImage)
        {
            displayImage.sprite = displaySpriteList[index];
            // Resizes the Image to the new sprite's own pixel size.
            displayImage.SetNativeSize();
        }

        m_currentDisplayIndex = index;

    }
}
