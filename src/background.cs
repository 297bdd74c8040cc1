using UnityEngine;

/// <summary>
/// One background object of a set. triggerBackgroundChange fades and shows it through its sprite.
/// </summary>
public class background : MonoBehaviour
{
    public void setAlpha(float alpha)
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        color.a = alpha;
        sprite.color = color;
    }

    public void setVisible(bool visible)
    {
        GetComponent<SpriteRenderer>().enabled = visible;
    }
}
