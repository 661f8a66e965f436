// Stand-in for NVLB's grave compass, a renderer: it keeps what it would draw and prints each Show and Hide.
using System;
using UnityEngine;

namespace NoVikingLeftBehind
{
    public class GraveCompassHud
    {
        public Vector2 Offset;
        public string ArrowChar, Hint;
        public float ArrowScale, EdgeMargin, HintAlpha, HintScale, Distance;
        public bool EdgeMode, Shown;
        public int Items;

        public void Show(Player player, Vector3 target, float distance)
        {
            Shown = true;
            Distance = distance;
            Console.WriteLine($"compass {ArrowChar} {Hint} ({distance:0.0} m)");
        }

        public void Hide()
        {
            Shown = false;
            Console.WriteLine("compass hidden");
        }

        public void SetHint(string hint) => Hint = hint;
        public void SetItems(int items) => Items = items;
    }
}
