// Does the host's part: loads the plug-in as BepInEx would, then loads the bodies as the game would.
using System;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;

namespace FatHuntress.Example
{
    /// <summary>
    /// Stands in for the host: it loads the plug-in as BepInEx would, then builds a Huntress body
    /// and loads it as the game would. It prints each skin the catalog reports for that body.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var plugin = typeof(FatHuntressPlugin).GetCustomAttribute<BepInPlugin>();
            Console.WriteLine("Loading " + plugin.Name + " " + plugin.Version);
            // Adding the component loads the plug-in and adds its hook, so this must run before
            // BodyCatalog.Init below, or the new skins never reach the body.
            new GameObject("BepInEx_Manager").AddComponent<FatHuntressPlugin>();

            var body = new GameObject("HuntressBody");
            var model = new GameObject("mdlHuntress", body);
            model.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "skinHuntressDefault", nameToken = "HUNTRESS_DEFAULT_SKIN_NAME" } };
            // Eleven renderers give the model an index 10, the eleventh renderer, which the added
            // skins point at; with fewer, each skin is skipped with a warning.
            for (var i = 0; i < 11; i++)
            {
                new GameObject("HuntressMesh" + i, model).AddComponent<Renderer>();
            }
            BodyCatalog.SetBodyPrefabs(new[] { body });
            BodyCatalog.Init();

            // Passing true also collects inactive children, and the array keeps child order, so
            // IndexOf below prints the position a skin targets, or -1 for a renderer outside this
            // body.
            var renderers = body.GetComponentsInChildren<Renderer>(true);
            foreach (var skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)))
            {
                Console.WriteLine(skin.name + ": \"" + Language.GetString(skin.nameToken, "en") + "\", icon " + skin.icon?.name);
                // The default skin built above sets no renderer infos or mesh replacements, so
                // null becomes an empty array and that loop runs zero times.
                foreach (var rendererInfo in skin.rendererInfos ?? new CharacterModel.RendererInfo[0])
                {
                    Console.WriteLine("  renderers[" + Array.IndexOf(renderers, rendererInfo.renderer) + "] material " + rendererInfo.defaultMaterial.name);
                }
                foreach (var meshReplacement in skin.meshReplacements ?? new SkinDef.MeshReplacement[0])
                {
                    Console.WriteLine("  renderers[" + Array.IndexOf(renderers, meshReplacement.renderer) + "] mesh " + meshReplacement.mesh.name);
                }
            }
        }
    }
}
