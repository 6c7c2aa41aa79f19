using UnityEngine;

/// <summary>
/// A lamp: state 0 shows the off colour, any other state the on colour, on this object's renderer.
/// </summary>
public class LEDColor : MonoBehaviour
{
    public Color OnColor = Color.red;
    public Color OffColor = Color.white;
    int mState = 0;

    public void SetState(int state)
    {
        mState = state;
        ShowColor();
    }

    public void SetOnColor(Color color)
    {
        OnColor = color;
        ShowColor();
    }

    public void SetOffColor(Color color)
    {
        OffColor = color;
        ShowColor();
    }

    void ShowColor()
    {
        Renderer rd = GetComponent<Renderer>();
        if (rd != null)
            rd.material.color = (mState == 0) ? OffColor : OnColor;
    }
}
