/*
 * Tints this object's own material by its XY position: the angle around the origin sets the hue,
 * and the distance divided by 10 sets the saturation. Value is always full.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class AngleHueColorizer : MonoBehaviour
{
    void Start()
    {
        Vector2 pos = new Vector2(transform.position.x, transform.position.y);
        float angle = Mathf.Atan2(pos.y, pos.x);
        if (angle < 0) angle += 2 * Mathf.PI;
        // For example, at (0, 5) the angle is π/2, which gives hue 0.25 and saturation 0.5.
        float hue = angle / (2 * Mathf.PI) % 1.0f;
        float distance = Mathf.Sqrt(Mathf.Pow(pos.x, 2) + Mathf.Pow(pos.y, 2))/10;
        print(gameObject.name + " " + hue.ToString() + " " + distance.ToString());
        Color myColor = Color.HSVToRGB(hue, distance, 1.0f);
        Renderer renderer = GetComponent<Renderer>();
        renderer.material = new Material(renderer.material);
        renderer.material.color = myColor;
        
    }
}
