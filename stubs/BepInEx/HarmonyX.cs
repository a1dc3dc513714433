// Stand-in for the two members of HarmonyX, the Harmony fork that BepInEx ships, that Lib.Harmony
// lacks; both hand on to Lib.Harmony, which does the patching.
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyXMembers
    {
        extension(Harmony harmony)
        {
            /// <summary>A new Harmony under the id, with every patch class of the assembly applied.</summary>
            public static Harmony CreateAndPatchAll(Assembly assembly, string harmonyInstanceId)
            {
                var created = new Harmony(harmonyInstanceId);
                created.PatchAll(assembly);
                return created;
            }

            /// <summary>Removes the patches made under this instance's id, and no others.</summary>
            public void UnpatchSelf() => harmony.UnpatchAll(harmony.Id);
        }
    }
}
