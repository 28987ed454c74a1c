/*
 * Holds the names of the decoration pieces that style one shop: roof, floor, walls, fence, doors,
 * carpet, mat and the two side decorations.
 */
using UnityEngine;

public class WorldDataStyle
{
    public string Roof;
    public string Floor;
    public string Wallpaper;
    public string Fence;
    public string Doors;
    public string Carpet;
    public string Front_Mat;
    public string Left_Decor;
    public string Right_Decor;

    /// <summary>
    /// The default style fills five pieces and passes each name to
    /// PlayerGlobals.Instance.AddDecoration; carpet, mat and the side decorations stay null.
    /// </summary>
    public WorldDataStyle()
    {
        Roof = "roof2";
        Floor = "tile-woodfloor";
        Doors = "door1";
        Wallpaper = "tilewall";
        Fence = "square_brick01";

        PlayerGlobals.Instance.AddDecoration(Roof);
        PlayerGlobals.Instance.AddDecoration(Floor);
        PlayerGlobals.Instance.AddDecoration(Doors);
        PlayerGlobals.Instance.AddDecoration(Wallpaper);
        PlayerGlobals.Instance.AddDecoration(Fence);
    }

    /// <summary>
    /// Copies the given names without passing any of them to AddDecoration; a null carpet or mat
    /// leaves that field null.
    /// </summary>
    public WorldDataStyle(string roof, string floor, string doors, string wallpaper, string carpet, string mat, string fence, string left, string right)
    {
        Roof = roof;
        Floor = floor;
        Doors = doors;
        Wallpaper = wallpaper;
        if(carpet != null)
        {
            Carpet = carpet;
        }
        if(mat != null)
        {
            Front_Mat = mat;
        }
        Fence = fence;
        Left_Decor = left;
        Right_Decor = right;
    }
}
