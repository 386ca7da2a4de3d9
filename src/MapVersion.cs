/*
 * Holds per-map version constants. GetMapVersion maps map number 1 to 1 and 2 through 8 to 0. Any
 * other number, including 9 and 10, returns 0.
 */
using UnityEngine;

public class MapVersion
{
    public const int Map01 = 1;
    public const int Map02 = 0;
    public const int Map03 = 0;
    public const int Map04 = 0;
    public const int Map05 = 0;
    public const int Map06 = 0;
    public const int Map07 = 0;
    public const int Map08 = 0;
    public const int Map09 = 0;
    public const int Map10 = 0;

    public static int GetMapVersion(int i)
    {
        if (i == 1) return Map01;
        else if (i == 2) return Map02;
        else if (i == 3) return Map03;
        else if (i == 4) return Map04;
        else if (i == 5) return Map05;
        else if (i == 6) return Map06;
        else if (i == 7) return Map07;
        else if (i == 8) return Map08;
        else return 0;
    }
}
