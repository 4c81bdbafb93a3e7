using UnityEngine;
/// <summary>
/// wrapper for RecTransform retriev width & height
/// and converts it to pixels,
/// so masking (which in shader takes in pixel values) becomes easier
/// </summary>
public static class RectTransformExtension
{
    public static (float,float) GetCanvasToCameraRelation(this RectTransform rt)
    {
        float wc = Camera.main.pixelWidth;
        float hc = Camera.main.pixelHeight;

        // compute canvas→screen scale
        float canvasW = 0;
        float canvasH = 0;
        var canvas = rt.GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            canvasW = Screen.width;
            canvasH = Screen.height;
        }
        else
        {
            var scaler = canvas.GetComponent<UnityEngine.UI.CanvasScaler>();
            canvasW = scaler.referenceResolution.x;
            canvasH = scaler.referenceResolution.y;
        }
        return (wc / canvasW, hc / canvasH);
    }

    public static float GetPixelWidth(this RectTransform rt)
    {

        (float, float) relation = rt.GetCanvasToCameraRelation();
        // pick off the right metric
        float rw = rt.rect.width ;
        // final pixel value
        return rw * Mathf.Max(relation.Item1,relation.Item2);
    }

    public static float GetPixelHeight(this RectTransform rt)
    {
        (float, float) relation = rt.GetCanvasToCameraRelation();
        // pick off the right metric
        float rh = rt.rect.height;
        // final pixel value
        return rh * Mathf.Max(relation.Item1, relation.Item2);
    }
}
