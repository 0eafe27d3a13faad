/*
 * On Awake, raises the object by half the text mesh height plus OffsetY, and keeps the original
 * height if that would reach ScreenHelper's top. So OffsetY must be set before Awake runs. SetText
 * and SetSize later change the text and its character size.
 */
using UnityEngine;

public class FloatingTextController : MonoBehaviour
{
    public float OffsetY = 0;
    private TextMesh _textMesh;

    void Awake()
    {
        _textMesh = GetComponentInChildren<TextMesh>();

        Vector3 extents = _textMesh.GetComponent<MeshRenderer>().bounds.extents;
        Vector3 pos = transform.position;
        pos.y += extents.y + OffsetY;

        if (pos.y >= ScreenHelper.Instance.Top)
        {
            pos.y = transform.position.y;
        }

        transform.position = pos;
    }

    public void SetText(string text)
    {
        _textMesh.text = text;
    }

    public void SetSize(float size)
    {
        _textMesh.characterSize = size;
    }
}
