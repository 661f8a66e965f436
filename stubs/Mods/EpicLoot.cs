// Stand-in for the EpicLoot mod: its recall of a thrown weapon, which the plug-in patches.
using System;
using System.Runtime.CompilerServices;

namespace EpicLoot.MagicItemEffects
{
    public static class RecallWeapon_Projectile_SpawnOnHit_Patch
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void IssueItemRecall(ItemDrop item, Projectile projectile) => Console.WriteLine("EpicLoot: weapon recalled");
    }
}
