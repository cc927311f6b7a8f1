/*
 * Lightens or darkens a color by a signed factor and keeps its alpha.
 */
using UnityEngine;

public static class ColorUtils {
    public static Color ChangeColorBrightness(Color color, float correctionFactor)
    {
        float red = color.r;
        float green = color.g;
        float blue = color.b;

        // A negative factor scales toward black: -0.25 multiplies each channel by 0.75, so 0.8
        // becomes 0.6.
        if (correctionFactor < 0)
        {
            correctionFactor = 1 + correctionFactor;
            red *= correctionFactor;
            green *= correctionFactor;
            blue *= correctionFactor;
        }
        else
        {
            // A positive factor moves each channel that fraction of the way to white: a factor of
            // 0.5 with red at 0.4 gives 0.7.
            red = (1 - red) * correctionFactor + red;
            green = (1 - green) * correctionFactor + green;
            blue = (1 - blue) * correctionFactor + blue;
        }

        return new Color(red, green, blue, color.a);
    }
}
