// Stand-in for the On.RoR2 hooks that are generated from the game: the hook on BodyCatalog.Init.
using System;

namespace On.RoR2
{
    public static class BodyCatalog
    {
        public delegate void orig_Init();

        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        /// <summary>
        /// Each hook wraps those added before it, so the last added runs first and the catalog's own
        /// work runs innermost.
        /// </summary>
        internal static void Run(orig_Init orig)
        {
            foreach (hook_Init hook in Init?.GetInvocationList() ?? new Delegate[0])
            {
                var inner = orig;
                orig = () => hook(inner);
            }
            orig();
        }
    }
}
