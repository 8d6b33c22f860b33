/*
 * Names a System.Drawing Color by finding the nearest entry in a fixed table of named colors. The
 * color's red, green and blue bytes become a Vector3, and each call rebuilds the reference table
 * and scans all of it. The entry with the smallest straight-line distance in RGB space wins. No
 * state is shared between calls, and the methods can be called in any order.
 */
using System.Drawing;
using System.Numerics;


namespace Ghost.Core.Helpers
{    
    /// <summary>
    /// Static extension-method holder, so GetColorName can be called as someColor.GetColorName()
    /// anywhere that imports this namespace.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Returns the name of the closest table entry rather than an exact match, so any of the
        /// 16.7 million RGB values maps to one of the table's names.
        /// </summary>
        public static string GetColorName(this Color color)
        {
            // Only R, G and B are read, and alpha is dropped, so a fully transparent red and an
            // opaque red both come out as "Red". Each byte widens to a float from 0 to 255,
            // matching the units of the table entries.
            Vector3 currentColor = new Vector3(color.R, color.G, color.B);
            return GetNearestColorName(currentColor);
        }
        /// <summary>
        /// Wraps the nearest-match search and turns a null result into string.Empty, so callers
        /// never receive null from GetColorName.
        /// </summary>
        private static string GetNearestColorName(Vector3 vect) // RGB values in range 0-255
        {
            // The table is built fresh here on every call, which allocates 140 ColorReference
            // objects per lookup.
            ColorReference color = GetClosestColor(GetColorReferences(), vect);
            // A null result is only possible if the table had no entries. With the 140 finite
            // entries below, the first comparison against infinity always succeeds, so a name is
            // always found.
            if (color != null)
            {
                return color.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Linear nearest-neighbour search. For example, the input (250,0,0) is 5 away from Red
        /// (255,0,0) and 70 away from Crimson (220,20,60), since √(30²+20²+60²)=70, so Red is
        /// returned.
        /// </summary>
        private static ColorReference GetClosestColor(ColorReference[] colorReferences, Vector3 currentColor)
        {
            ColorReference nearestColor = null;
            // Starting at positive infinity lets the first entry always become the provisional
            // nearest, with no special case for the first pass.
            float shortestDistance = float.PositiveInfinity;
            foreach (ColorReference color in colorReferences)
            {
                // Euclidean distance treats the three channels equally, so the match is by raw RGB
                // closeness, not by perceived color difference.
                float currentDistance = Vector3.Distance(color.Argb, currentColor);
                // The strict less-than keeps the earlier entry on a tie. Aqua and Cyan share
                // (0,255,255), so Aqua wins, and Fuschia wins over Magenta at (255,0,255).
                if (currentDistance < shortestDistance)
                {
                    nearestColor = color;
                    shortestDistance = currentDistance;
                }
            }
            return nearestColor;
        }

        /// <summary>
        /// Supplies the reference palette as an array of 140 name/RGB pairs. The declared size must
        /// equal the number of initializers or the code will not compile, so adding or removing an
        /// entry means changing 140 as well.
        /// </summary>
        private static ColorReference[] GetColorReferences()
        {
            // Entries are listed in alphabetical order. Order matters only for ties, where the
            // earlier entry is the one returned. The displayed name is whatever string is stored
            // here, so any spelling in a Name value reaches callers unchanged.
            ColorReference[] ret = new ColorReference[140]{
			new(){Name="Alice Blue",Argb=new (240,248,255)},
			new(){Name="Antique White",Argb=new (250,235,215)},
			new(){Name="Aqua",Argb=new (0,255,255)},
			new(){Name="Aquamarine",Argb=new (127,255,212)},
			new(){Name="Azure",Argb=new (240,255,255)},
			new(){Name="Beige",Argb=new (245,245,220)},
			new(){Name="Bisque",Argb=new (255,228,196)},
			new(){Name="Black",Argb=new (0,0,0)},
			new(){Name="Blanched Almond",Argb=new (255,235,205)},
			new(){Name="Blue",Argb=new (0,0,255)},
			new(){Name="Blue Violet",Argb=new (138,43,226)},
			new(){Name="Brown",Argb=new (165,42,42)},
			new(){Name="Burly Wood", Argb= new (222,184,135)},
			new(){Name="Cadet Blue",Argb=new (95,158,160)},
			new(){Name="Chartreuse", Argb = new (127, 255,0)},
			new(){Name="Chocolate",Argb=new (210,105,30)},
			new(){Name="Coral",Argb=new (255,127,80)},
			new(){Name="Cornflower Blue",Argb=new (100,149,237)},
			new(){Name="Cornsilk",Argb=new (255,248,220)},
			new(){Name="Crimson",Argb=new (220, 20, 60)},
			new(){Name="Cyan",Argb=new (0, 255, 255)},
			new(){Name="Dark Blue",Argb=new (0, 0,139)},
			new(){Name="Dark Cyan",Argb=new (0, 139, 139)},
			new(){Name="Dark Glodenrod",Argb=new (184, 134, 11)},
			new(){Name="Dark Gray",Argb=new (169, 169, 169)},
			new(){Name="Dark Green",Argb=new (0, 100, 0)},
			new(){Name="Dark Khaki",Argb=new (189, 183, 107)},
			new(){Name="Dark Magena",Argb=new (139, 0, 139)},
			new(){Name="Dark Olive Green",Argb=new ( 85, 107, 47)},
			new(){Name="Dark Orange",Argb=new (255,140, 0)},
			new(){Name="Dark Orchid",Argb=new (153, 50,204)},
			new(){Name="Dark Red",Argb=new (139, 0, 0)},
			new(){Name="Dark Salmon",Argb=new (233, 150, 122)},
			new(){Name="Dark Sea Green", Argb=new (143, 188, 139)},
			new(){Name="Dark Slate Blue",Argb=new (72, 61, 139)},
			new(){Name="Dark Slate Gray",Argb=new (47, 79, 79)},
			new(){Name="Dark Turquoise",Argb=new (0, 206, 209)},
			new(){Name="Dark Violet",Argb=new (148, 0, 211)},
			new(){Name="Deep Pink",Argb=new (255, 20, 147)},
			new(){Name="Deep Sky Blue",Argb=new (0, 191, 255)},
			new(){Name="Dim Gray",Argb=new (105, 105, 105)},
			new(){Name="Dodger Blue", Argb=new (30, 144, 255)},
			new(){Name="Firebrick",Argb=new (178, 34, 34)},
			new(){Name="Floral White",Argb=new (255, 250, 240)},
			new(){Name="Forest Green",Argb=new (34, 139, 34)},
			new(){Name="Fuschia",Argb=new(255, 0, 255)},
			new(){Name="Gainsboro",Argb=new (220, 220, 220)},
			new(){Name="Ghost White", Argb=new (248, 248, 255)},
			new(){Name="Gold",Argb=new (255, 215, 0)},
			new(){Name="Goldenrod",Argb=new (218, 165, 32)},
			new(){Name="Gray",Argb=new (128, 128, 128)},
			new(){Name="Green",Argb=new (0, 128, 0)},
			new(){Name="Green Yellow",Argb=new (173, 255, 47)},
			new(){Name="Honeydew",Argb=new (240, 255, 240)},
			new(){Name="Hot Pink",Argb=new (255, 105, 180)},
			new(){Name="Indian Red", Argb=new (205, 92, 92)},
			new(){Name="Indigo",Argb=new (75, 0, 130)},
			new(){Name="Ivory",Argb=new (255, 255, 240)},
			new(){Name="Khaki",Argb=new (240, 230, 140)},
			new(){Name="Lavender",Argb=new (230, 230, 250)},
			new(){Name="Lavender Blush",Argb=new (255, 240, 245)},
			new(){Name="Lawn Green",Argb=new (124, 252, 0)},
			new(){Name="Lemon Chiffon",Argb=new (255, 250, 205)},
			new(){Name="Light Blue",Argb=new (173, 216, 230)},
			new(){Name="Light Coral",Argb=new (240, 128, 128)},
			new(){Name="Light Cyan",Argb=new (224, 255, 255)},
			new(){Name="Light Goldenrod Yellow",Argb=new (250, 250, 210)},
			new(){Name="Light Green",Argb=new (144, 238, 144)},
			new(){Name="Light Gray",Argb=new (211, 211, 211)},
			new(){Name="Light Pink",Argb=new (255, 182, 193)},
			new(){Name="Light Salmon",Argb=new (255, 160, 122)},
			new(){Name="Light Sea Green",Argb=new (32, 178, 170)},
			new(){Name="Light Sky Blue",Argb=new (135, 206, 250)},
			new(){Name="Light Slate Gray",Argb=new (119, 136, 153)},
			new(){Name="Light Steel Blue",Argb=new (176, 196, 222)},
			new(){Name="Light Yellow",Argb=new (255, 255, 224)},
			new(){Name="Lime",Argb=new (0, 255, 0)},
			new(){Name="Lime Green",Argb=new (50, 205, 50)},
			new(){Name="Linen",Argb=new (250, 240, 230)},
			new(){Name="Magenta",Argb=new (255, 0, 255)},
			new(){Name="Maroon",Argb=new (128, 0, 0)},
			new(){Name="Medium Aquamarine",Argb=new (102, 205, 170)},
			new(){Name="Medium Blue",Argb=new (0, 0, 205)},
			new(){Name="Medium Orchid",Argb=new (186, 85, 211)},
			new(){Name="Medium Purple",Argb=new (147, 112, 219)},
			new(){Name="Medium Sea Green",Argb=new (60, 179, 113)},
			new(){Name="Medium Slate Blue",Argb=new (123, 104, 238)},
			new(){Name="Medium Spring Green",Argb=new (0, 250, 154)},
			new(){Name="Medium Turquoise",Argb=new (72, 209, 204)},
			new(){Name="Medium Violet Red",Argb=new (199, 21, 133)},
			new(){Name="Midnight Blue",Argb=new (25, 25, 112)},
			new(){Name="Mint Cream",Argb=new (245, 255, 250)},
			new(){Name="Misty Rose",Argb=new (255, 228, 225)},
			new(){Name="Moccasin",Argb=new (255, 228, 181)},
			new(){Name="Navajo White",Argb=new (255, 222, 173)},
			new(){Name="Navy",Argb=new (0, 0, 128)},
			new(){Name="Old Lace",Argb=new (253, 245, 230)},
			new(){Name="Olive",Argb=new (128, 128, 0)},
			new(){Name="Olive Drab",Argb=new (107, 142, 35)},
			new(){Name="Orange",Argb=new (255, 165, 0)},
			new(){Name="Orange Red", Argb=new (255, 69, 0)},
			new(){Name="Orchid",Argb=new (218, 112, 214)},
			new(){Name="Pale Goldenro",Argb=new (238, 232, 170)},
			new(){Name="Pale Green",Argb=new (152, 251, 152)},
			new(){Name="Pale Turquoise",Argb=new (175, 238, 238)},
			new(){Name="Pale Violet Red",Argb=new (219, 112, 147)},
			new(){Name="Papaya Whip",Argb=new (255, 239, 213)},
			new(){Name="Peach Puff",Argb=new (255, 218, 185)},
			new(){Name="Peru",Argb=new (205, 133, 63)},
			new(){Name="Pink",Argb=new (255, 192, 203)},
			new(){Name="Plum",Argb=new (221, 160, 221)},
			new(){Name="Powder Blue",Argb=new (176, 224, 230)},
			new(){Name="Purple",Argb=new (128, 0, 128)},
			new(){Name="Red",Argb=new (255, 0, 0)},
			new(){Name="Rosy Brown",Argb=new (188, 143, 143)},
			new(){Name="Royal Blue",Argb=new (65, 105, 225)},
			new(){Name="Saddle Brown",Argb=new (139, 69, 19)},
			new(){Name="Salmon",Argb=new (250, 128, 114)},
			new(){Name="Sandy Brown",Argb=new (244, 164, 96)},
			new(){Name="Sea Green",Argb=new (46, 139, 87)},
			new(){Name="Seashell",Argb=new (255, 245, 238)},
			new(){Name="Sienna",Argb=new (160, 82, 45)},
			new(){Name="Silver",Argb=new (192, 192, 192)},
			new(){Name="Sky Blue",Argb=new (135, 206, 235)},
			new(){Name="Slate Blue",Argb=new (106, 90, 205)},
			new(){Name="Slate Gray",Argb=new (112, 128, 144)},
			new(){Name="Snow",Argb=new (255, 250, 250)},
			new(){Name="Spring Green",Argb=new (0, 255, 127)},
			new(){Name="Steel Blue",Argb=new (70, 130, 180)},
			new(){Name="Tan",Argb=new (210, 180, 140)},
			new(){Name="Teal",Argb=new (0, 128, 128)},
			new(){Name="Thistle",Argb=new (216, 191, 216)},
			new(){Name="Tomato",Argb=new (255, 99, 71)},
			new(){Name="Turquoise",Argb=new (64, 224, 208)},
			new(){Name="Violet",Argb=new (238, 130, 238)},
			new(){Name="Wheat",Argb=new (245, 222, 179)},
			new(){Name="White",Argb=new (255, 255, 255)},
			new(){Name="White Smoke",Argb=new (245, 245, 245)},
			new(){Name="Yellow",Argb=new (255, 255, 0)},
			new(){Name="Yellow  Green",Argb=new (154, 205, 50)}};

            // Returns a new array each time, so a caller that modifies it does not affect later
            // lookups.
            return ret;
        }
    }

    /// <summary>
    /// Plain data holder pairing a display name with a point in RGB space; the search reads both
    /// properties but never changes them.
    /// </summary>
    public class ColorReference
    {
        public string Name { get; set; }
        /// <summary>
        /// X, Y and Z hold red, green and blue in the 0 to 255 range, with no alpha component
        /// despite the property's name. Values must stay on that scale to be comparable with colors
        /// converted in GetColorName.
        /// </summary>
        public Vector3 Argb { get; set; }
    }
}
